/*
 * Reads a product's prerequisite XML and checks its PowerShell modules on the local machine.
 * TestPrerequisites walks the root's child elements, tests those of type psmodule through
 * PSModule.Test and records one OneTestStatus per prerequisite. GetTestPSModules only lists the
 * psmodule elements as PSModule objects, and PSModule.Test asks an in-process PowerShell for the
 * installed versions of a module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Xml.Linq;
using PelvatraCommon;
using PelvatraPrerequisiteXml;

namespace PelvatraPrerequisiteTest
{
    /// <summary>
    /// Outcome of one prerequisite; of these, only failed makes TestPrerequisites return false.
    /// </summary>
    public enum TestStatus
    {
        passed,
        failed,
        no_need,
        unkonw,
        empty_set
    }

    public class OneTestStatus
    {
        public TestStatus status { get; set; }
        public string Description { get; set; }
    }

    public static class Test
    {
        /// <summary>
        /// Runs every prerequisite of a product's prerequisite XML into result. False when one
        /// failed; a prerequisite that could not be tested is unknown, one of an unknown kind too.
        /// </summary>
        public static bool TestPrerequisites(string prerequisiteXml, ref Dictionary<Prerequiste, OneTestStatus> result, bool includeVersionTest)
        {
            // Replaced, not added to, so entries from an earlier call are dropped.
            result = new Dictionary<Prerequiste, OneTestStatus>();
            // XDocument.Parse throws on null or malformed XML; only direct children of the root
            // count as prerequisites.
            foreach (XElement element in XDocument.Parse(prerequisiteXml).Root.Elements())
            {
                Prerequiste prerequisite = Prerequiste.Parse(element);
                OneTestStatus status = new OneTestStatus { status = TestStatus.unkonw };
                // Compared case-sensitively, so any other type, psmodule in other case included,
                // stays unkonw.
                if (prerequisite.Type == "psmodule")
                {
                    // An empty version means no version check; new Version throws on text it can't
                    // parse, which ends the whole call.
                    PSModule module = new PSModule { ModuleName = prerequisite.Name, Version = string.IsNullOrEmpty(prerequisite.Version) ? null : new Version(prerequisite.Version) };
                    string output;
                    bool cannotTest;
                    bool passed = module.Test(includeVersionTest, out output, out cannotTest);
                    // cannotTest wins over passed, so a PowerShell error gives unkonw rather than
                    // failed.
                    status.status = cannotTest ? TestStatus.unkonw : passed ? TestStatus.passed : TestStatus.failed;
                    status.Description = output;
                }
                else
                    status.Description = string.Format("Unknown prerequisite '{0}'", prerequisite.Type);
                // Add throws if an equal prerequisite is already a key.
                result.Add(prerequisite, status);
            }
            // Unknown results don't fail the set, so XML with only unknown prerequisites, or none
            // at all, returns true.
            return !result.Values.Any(m => m.status == TestStatus.failed);
        }

        /// <summary>
        /// The PowerShell modules a prerequisite XML requires: its psmodule elements, each with a
        /// name and an optional minimum version.
        /// </summary>
        public static void GetTestPSModules(string prerequisiteXml, out List<PSModule> psModules)
        {
            psModules = new List<PSModule>();
            // Unlike TestPrerequisites, null or empty XML yields an empty list instead of an
            // exception.
            if (string.IsNullOrEmpty(prerequisiteXml))
                return;

            // Descendants finds psmodule elements at any depth; a missing name or version
            // attribute casts to null.
            foreach (XElement e in XDocument.Parse(prerequisiteXml).Descendants("psmodule"))
            {
                string version = (string)e.Attribute("version");
                psModules.Add(new PSModule
                {
                    ModuleName = (string)e.Attribute("name"),
                    Version = string.IsNullOrEmpty(version) ? null : new Version(version)
                });
            }
        }
    }

    public class PSModule
    {
        public string ModuleName { get; set; }
        public Version Version { get; set; }

        /// <summary>
        /// Whether the module is installed on this machine (in the version asked for, with
        /// includeVersionTest). cannotTest is set when PowerShell could not be asked.
        /// </summary>
        public bool Test(bool includeVersionTest, out string testOutput, out bool cannotTest)
        {
            cannotTest = false;
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.AddCommand("Get-Module").AddParameter("ListAvailable").AddParameter("Name", ModuleName);
                    // Keeps each Version property that is a Version, one for each listing
                    // Get-Module returns.
                    List<Version> versions = ps.Invoke().Select(m => m.Properties["Version"]?.Value as Version).Where(m => m != null).ToList();

                    if (versions.Count == 0)
                    {
                        testOutput = string.Format("PS Module '{0}' is NOT installed", ModuleName);
                        return false;
                    }

                    // The highest installed version is compared; for example, with 1.2 and 2.0
                    // installed and 1.5 required, 2.0 is compared and passes.
                    Version installed = versions.Max();
                    // Without includeVersionTest or a required Version, any installed copy passes.
                    if (includeVersionTest && Version != null && installed < Version)
                    {
                        testOutput = string.Format("PS Module '{0}' {1} is installed, but {2} or later is required", ModuleName, installed, Version);
                        return false;
                    }

                    testOutput = string.Format("PS Module '{0}' {1} is installed", ModuleName, installed);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from PowerShell.Create, sets cannotTest and puts
                // its text in testOutput.
                cannotTest = true;
                testOutput = ex.ExceptionSimpleToString();
                return false;
            }
        }
    }
}
