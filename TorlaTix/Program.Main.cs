/*
 * Provides the console entry point and its usage text. Main registers an assembly-resolve hook on
 * the current application domain, then passes the raw arguments to MainHelper and returns that
 * method's integer result as the process exit code. ShowUsage prints one line for each accepted
 * switch form, each starting with the running executable's file name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Management.Automation;
using Microsoft.Win32;

using PelvatraPrerequisiteTest;

using PelvatraCommon;

using PelvatraOmegaCore;
using PelvatraOmegaDataLink;

using PelvatraAtlasCommon;
using PelreVel;

using AAMCommon;

using AOF_DATA;

using AAM_DATA;

using PelvatraOmegaCommon;

using PelvatraOmega_DATA;

using PelvatraWin32APIHelper;

using PelvatraGSO_DATA;
using PelvatraGSOHelper;

using RalriTor;


using PelvatraOmega_DAL;


namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Takes no arguments, reads no state and writes only to standard output, one
        /// Console.WriteLine per command form, so it can be called at any point in argument
        /// handling.
        /// </summary>
        private static void ShowUsage()
        {
            // The name comes from the entry assembly's location, so the text follows a renamed
            // executable: for a path ending in \tools\x.exe every line begins with x.exe.
            string prog = System.IO.Path.GetFileName(Assembly.GetEntryAssembly().Location);

            // {0} is a composite-format placeholder, and each line fills it with prog.
            Console.WriteLine("Usage: {0} [/help | /?]", prog);

            // Every maintenance command below also lists the Pelvatra_Password switch; only the
            // integrity and send forms are shown without it.
            Console.WriteLine("Usage: {0} /administrator [/reset] [/account:xxxx] /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /service /account:xxxx /password:xxxx /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /certificate /thumbprint:xxxx /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /firewall /allowed_ip:xxxx /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /cluster /name:xxxx /Pelvatra_Password:xxxx", prog);

            // Square brackets mark optional parts and a bar separates alternatives, so /normal,
            // /suspend and /trial are choices of one mode and /email may be left out.
            Console.WriteLine("Usage: {0} /change_generator_mode [/normal|/suspend|/trial] [/email:xxxxx] /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /change_generator /old:xxxx /new:xxxx /Pelvatra_Password:xxxx", prog);

            Console.WriteLine("Usage: {0} /change_sql_database /server:xxxx /database:xxxx [/logon:xxxx] [/password:xxxx] /Pelvatra_Password:xxxx", prog);
            
            Console.WriteLine("Usage: {0} /move_path /path:xxxx /Pelvatra_Password:xxxx", prog);

            // The /relator forms share the optional [/name:xxxx] [/folder] prefix and differ in
            // the action switch that follows it.
            Console.WriteLine("Usage: {0} /relator [/name:xxxx] [/folder] [/production | /test_mode | /reactivate /pool_dynamic /schedule_dynamic] /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /relator [/name:xxxx] [/folder] /suspend:nnnn /Pelvatra_Password:xxxx", prog);
            
            Console.WriteLine("Usage: {0} /relator [/name:xxxx] [/folder] /restore_engine /bku:xxxx /Pelvatra_Password:xxxx", prog);
            
            Console.WriteLine("Usage: {0} /relator [/name:xxxx] [/folder] /show [/show:production | /show:test_mode] /bku:xxxx [/csv:xxxx] /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /relator [/name:xxxx] [/folder] /cross_check /bku:xxxx [/csv:xxxx] [/simulate] /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /relator [/name:xxxx] [/folder] /cross_check_and_sync [/remove_test_mode] [/csv:xxxx] [/simulate] /bku:xxxx /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /relator [/name:xxxx] [/folder] /not_test_offline_node /Pelvatra_Password:xxxx", prog);

            Console.WriteLine("Usage: {0} /relator [/name:xxxx] [/folder] /assign:mgroup~generator /Pelvatra_Password:xxxx", prog);
   
            // Most /cmdbx forms act on the nodes named by /nodes, but /list_suspend takes an
            // output file and /sync takes a /bku or /csv source instead.
            Console.WriteLine("Usage: {0} /cmdbx [/delete | /unlicense | /license] /nodes:xxxx [/toolset:xxxx] /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /cmdbx [/suspend:nnnn | /reactivate] /nodes:xxxx /Pelvatra_Password:xxxx", prog);

            Console.WriteLine("Usage: {0} /cmdbx /list_suspend /output:file /Pelvatra_Password:xxxx", prog);

            Console.WriteLine("Usage: {0} /cmdbx /sync /bku:xxxx [/wipe] /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /cmdbx /sync /csv:xxxx [/group:xxxx] /Pelvatra_Password:xxxx", prog);

            Console.WriteLine("Usage: {0} /cmdbx /update /nodes:xxxx [/property:key:value...] [/group:xxxx] [/toolset:xxxx] /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /cmdbx /mgroup [/add | /remove] /nodes:xxxx /group:xxxx /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /cmdbx /redundant [/list | /simulate | /merge] [/nodes:xxxx] [/include_ip] [/csv:xxxx] /Pelvatra_Password:xxxx", prog);

            Console.WriteLine("Usage: {0} /purge /compliance [/repository:xxxx] [/batch:nnnn] /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /purge /performance [/datastore:xxxx] [/batch:nnnn] /Pelvatra_Password:xxxx", prog);
            
            Console.WriteLine("Usage: {0} /change_node_type /nodes:xxxx [/windows|/unix|/linux|/aix|/hp-ux|/sunos|/sco|/ipaddress] /Pelvatra_Password:xxxx", prog);

            Console.WriteLine("Usage: {0} /task /csv:xxxx [/include_all] /Pelvatra_Password:xxxx", prog);

            Console.WriteLine("Usage: {0} /ownership /reset [/new:xxxxx] /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /ownership /owner:xxxxx [/new:xxxxx] [name:xxxxx] [/simulate] /Pelvatra_Password:xxxxx", prog);

            Console.WriteLine("Usage: {0} /wia [/enable | /disable] /Pelvatra_Password:xxxx", prog);
            Console.WriteLine("Usage: {0} /wia [/https:xxxx] [/http:xxxx] [/thumbprint:xxxx] [/allowed_ip:xxxxx] /Pelvatra_Password:xxxx", prog);
            // Doubled braces are the format-string escape, so the console shows the literal text
            // /backend:{default} rather than treating it as a placeholder.
            Console.WriteLine("Usage: {0} /wia [/backend:ip1,ip2... | /backend:{{default}}] /Pelvatra_Password:xxxx", prog);

            Console.WriteLine("Usage: {0} /resource_limit [/default] /Pelvatra_Password:xxxx", prog);
            // nnn marks a numeric value, while xxxx marks free text such as a name, path or
            // address.
            Console.WriteLine("Usage: {0} /cpu_limit [/total:nnn] [/process:nnn] /Pelvatra_Password:xxxx", prog);

            Console.WriteLine("Usage: {0} /pelvatra_free_monitoring [/enable | /disable] /Pelvatra_Password:xxxx", prog);

            Console.WriteLine("Usage: {0} /fix_logon_logoff_sql_index /Pelvatra_Password:xxxx", prog);

            Console.WriteLine("Usage: {0} /patch /file:xxxxx /Pelvatra_Password:xxxx", prog);

            // /email is listed both bare and with a value, so either form is shown as accepted.
            Console.WriteLine("Usage: {0} /integrity [/all] [/email | /email:xxxx] [/email_to_pelvatra] [/exclude_runtime_data]", prog);

            Console.WriteLine("Usage: {0} /send /from:xxxx [/email:xxxx] /file:xxxx", prog);

            return;
        }

        static int Main(string[] args)
        {
            // Installing the hook before the call to MainHelper lets assemblies needed by
            // MainHelper's code be located through it when the runtime first loads them; if the
            // order were swapped, any load triggered before registration would not reach the hook.
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
          
            // The integer from MainHelper is returned unchanged as the exit code, and no exception
            // handling surrounds the call here, so an exception that escapes MainHelper ends the
            // process.
            return MainHelper(args);
		} // End Main
    }
}
