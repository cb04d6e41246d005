/*
 * Converts stored credential and entity records into API-facing objects. GetCredential reads a
 * credential table row, copies its common header fields, then fills exactly one type-specific
 * block chosen by the row's runtime subtype, decrypting stored secrets unless told not to.
 * GetMachineTags opens its own data context, finds an entity by exact name and returns up to three
 * tags, preferring a matching port's tags over the machine's own. Each returned tag is passed
 * through TranslateTag, which swaps a %KEY% placeholder for a value from the entity's extended
 * properties.
 */
using PelvatraAtlasWebApiData;
using System;
using System.Linq;
using PelvatraCommon;
using PelvatraAtlas_DATA.Models;
using PelvatraAtlas_DATA;
using PelvatraAtlas_DAL;

namespace PelreVel
{
    public static partial class PelvatraAtlasExtensions
    {
        // Get a credential in OmegaCredential format, which includes type-specific fields.
        public static OmegaCredential GetCredential(this OmegaCredentialTable cred, bool bDecrypt = true)
        {
            // Common fields are copied first for every subtype; the record_header values must be
            // present, since they are read without a null check.
            var ocred = new OmegaCredential()
                {
                    uuid = cred.uuid,
                    create_domain = cred.record_header.create_domain,
                    create_user = cred.record_header.create_user,
                    create_time_utc = cred.record_header.create_time_utc,
                    modify_time_utc = cred.record_header.modify_time_utc,
                    name = cred.name,
                    description = cred.description
                };

            // The subtype checks run in order and only the first match fills a block; a row
            // matching none of them returns with only the common fields and no type set.
            if (cred is OmegaCredentialPasswordTable)
            {
                OmegaCredentialPasswordTable credt = cred as OmegaCredentialPasswordTable;
                // The type string tells the caller which of the nested blocks (userpass, vmware,
                // xen, azure, hyperv, snmp) holds the data.
                ocred.type = "pass";
                ocred.userpass = new OmegaCredentialUserPass()
                {
                    logon = credt.logon,
                    password = bDecrypt ? Utilities.EncryptOrDecryptPassword(credt.logon, credt.password, false) : credt.password
                };
            }
            else if (cred is OmegaCredentialVMwareTable)
            {
                OmegaCredentialVMwareTable credt = cred as OmegaCredentialVMwareTable;
                ocred.type = "vmware";
                ocred.vmware = new OmegaCredentialVMware()
                {
                    vm_logon = credt.logon,
                    vm_password = bDecrypt ? PelvatraCommon.Utilities.EncryptOrDecryptPassword(credt.logon, credt.password, false) : credt.password,
                    VMPort = credt.port,
                    bNoHttps = credt.bNoHttps,
                    VCenter = credt.VCenter
                };
            }
            else if (cred is OmegaCredentialXenTable)
            {
                OmegaCredentialXenTable credt = cred as OmegaCredentialXenTable;
                ocred.type = "xen";
                ocred.xen = new OmegaCredentialXen()
                {
                    Logon = credt.Logon,
                    Password = bDecrypt ? PelvatraCommon.Utilities.EncryptOrDecryptPassword(credt.Logon, credt.Password, false) : credt.Password,
                    XenServer = credt.XenServer,
                    Port = credt.Port
                };
            }
            else if (cred is OmegaCredentialAzureTable)
            {
                OmegaCredentialAzureTable credt = cred as OmegaCredentialAzureTable;
                ocred.type = "azure";
                // The Azure block carries only identifiers and a certificate thumbprint, so
                // bDecrypt has no effect on this subtype.
                ocred.azure = new OmegaCredentialAzure()
                {
                    ApplicationId = credt.ApplicationId,
                    DirectoryId = credt.DirectoryId,
                    CertificateThumbPrint = credt.CertificateThumbPrint
                };
            }
            else if (cred is OmegaCredentialHyperVTable)
            {
                OmegaCredentialHyperVTable credt = cred as OmegaCredentialHyperVTable;
                ocred.type = "hyperv";
                ocred.hyperv = new OmegaCredentialHyperV()
                {
                    Logon = credt.Logon,
                    Password = bDecrypt ? PelvatraCommon.Utilities.EncryptOrDecryptPassword(credt.Logon, credt.Password, false) : credt.Password,
                    HyperVHost = credt.HyperVHost,
                    bPSHttps = credt.bPSHttps,
                    PSPort = credt.PSPort
                };
            }
            else if (cred is OmegaCredentialSnmpTable)
            {
                OmegaCredentialSnmpTable credt = cred as OmegaCredentialSnmpTable;
                ocred.type = "snmp";
                ocred.snmp = new OmegaCredentialSnmp()
                {
                    version = credt.version,
                    Community = credt.Community,
                    SnmpUser = credt.SnmpUser,
                    SnmpAuthPassword = bDecrypt ? PelvatraCommon.Utilities.EncryptOrDecryptPassword(credt.SnmpUser, credt.SnmpAuthPassword, false) : credt.SnmpAuthPassword,
                    SnmpEncryptPassword = bDecrypt ? PelvatraCommon.Utilities.EncryptOrDecryptPassword(credt.SnmpUser, credt.SnmpEncryptPassword, false) : credt.SnmpEncryptPassword,
                    AuthenticationProtocol = credt.AuthenticationProtocol,
                    EncryptionAlgorithm = credt.EncryptionAlgorithm,
                    Port = credt.Port
                };
            }

            return ocred;
        }

        // If the tag looks like %NAME%, look up a value for the tag by searching for an entity extended property with the specified key and
        // the specified product as the vendor. If none found, look for a property with an empty vendor or "*". If not found, just return
        // tag. Basically a poor person's templating facility.
        private static string TranslateTag(this string tag, string product, EntityTable node)
        {
            if(string.IsNullOrEmpty(tag))
                return tag;

            // A node with no loaded extended properties cannot resolve anything, so the tag passes
            // through as given.
            if(node.entityextendedpropertys == null)
                return tag;

            // After trimming, any return below gives the trimmed tag, not the original text.
            tag = tag.Trim();
            if(tag.Length < 2 || !tag.StartsWith("%") || !tag.EndsWith("%"))
                return tag;

            // Strips the percent signs: "%SITE%" gives the key "SITE"; "%%" gives an empty key and
            // is returned as "%%".
            string keyname = tag.Substring(1, tag.Length - 2);
            if(string.IsNullOrEmpty(keyname))
                return tag;

            // The vendor-specific lookup runs first, comparing vendor and key case-insensitively,
            // so a product-specific value overrides a generic one.
            EntityExtendedPropertyTable prop = node.entityextendedpropertys
                .Where(e => string.Compare(e.Vendor, product, true) == 0 && string.Compare(e.Key, keyname, true) == 0).FirstOrDefault();
            if (prop != null)
                return prop.Value;

            // Try without the vendor
            prop = node.entityextendedpropertys
                .Where(e => (string.IsNullOrEmpty(e.Vendor) || e.Vendor == "*") && string.Compare(e.Key, keyname, true) == 0).FirstOrDefault();
            if (prop != null)
                return prop.Value;

            return tag;
        }

        public static MachineTags GetMachineTags(this string machine, string port, string vendor)
        {
            using (PelvatraAtlas_DataContext entities = PelvatraAtlas_COPIA.GetDbContext())
            {
                // Only the first entity whose name equals the machine string is used.
                var node = entities.entitys.Where(m => m.name == machine).FirstOrDefault();
                if (node == null)
                    return null;

                // Port tags are considered only when a port name is given and the entity is an IP
                // device.
                if (!string.IsNullOrEmpty(port) && node is IpDeviceTable)
                {
                    IpDeviceTable d = node as IpDeviceTable;
                    if (d.ipdeviceports != null)
                    {
                        foreach (IpDevicePortTable p in d.ipdeviceports)
                        {
                            // Ports are matched by the name GetPortName builds from ifindex,
                            // ifname and port, ignoring case; only the first match is examined.
                            if (string.Compare(port, ATMCommon.Constants.GetPortName(p.ifindex, p.ifname, p.port), true) == 0)
                            {
                                // A matching port with all three tags empty ends the search and
                                // falls through to the machine's own tags.
                                if (string.IsNullOrEmpty(p.tag_1) && string.IsNullOrEmpty(p.tag_2) && string.IsNullOrEmpty(p.tag_3))
                                    break;

                                return new MachineTags()
                                {
                                    tag_1 = p.tag_1?.TranslateTag(vendor, node),
                                    tag_2 = p.tag_2?.TranslateTag(vendor, node),
                                    tag_3 = p.tag_3?.TranslateTag(vendor, node)
                                };
                            }
                        }
                    }
                }

                // No port tags, return the tags we have on the machine itself if any exist.
                if (!string.IsNullOrEmpty(node.tag_1) || !string.IsNullOrEmpty(node.tag_2) || !string.IsNullOrEmpty(node.tag_3))
                {
                    // Machine-level tags are returned when at least one of the three is non-empty.
                    return new MachineTags()
                    {
                        tag_1 = node.tag_1?.TranslateTag(vendor, node),
                        tag_2 = node.tag_2?.TranslateTag(vendor, node),
                        tag_3 = node.tag_3?.TranslateTag(vendor, node)
                    };
                }

                // Null means neither a matching port nor the machine itself has any tag.
                return null;
            }
        }

    }
}
