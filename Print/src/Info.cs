/*
 * Logs the "message" element of a parameter tree at info level, through a plugin offered in two
 * API versions. Info returns a V1 or V2 instance for a requested version number and adds both
 * supported numbers to the caller's list. V1's Run returns nothing, while V2's Run returns a new
 * tree whose "return" element is 0 once the message has been logged. V2 answers every lint request
 * with an exception.
 */
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Plugin;
using Newtonsoft.Json;
using System.Reflection;
using PluginV1 = KubeOps.Commons.Interface.Plugin.V1;
using PluginV2 = KubeOps.Commons.Interface.Plugin.V2;

namespace Print {
    /// <summary>
    /// class providing access to the plugin, by exposing also the version info
    /// </summary>
    public class Info : IPluginInfo {
        /// <summary>
        /// Maps 1 to V1 and 2 to V2; any other number, such as 3, throws instead of returning null.
        /// </summary>
        public object GetInstance(int version) {
            return version switch {
                1 => new V1(),
                2 => new V2(),
                _ => throw new System.Exception("Plugin Print APIVersion not supported: " + version),
            };
        }

        /// <summary>
        /// Appends to the caller's list and returns that same list, so earlier entries stay ahead
        /// of 1 and 2, and a list that already holds them gets duplicates.
        /// </summary>
        public IList<int> GetVersionInfo(IList<int> versionList) {
            versionList.Add(1); // this is the original V1 with void Run..
            versionList.Add(2); // this is the V2 with ITree Run
            return versionList;
        }
    }

    public class V1 : PluginV1.IPlugin {
        public string GetName()
        {
            // The name comes from the assembly, so V1 and V2 report the same name.
            return typeof(V1).Assembly.GetName().Name!;
        }

        public string GetVersion()
        {
            // This is the assembly's informational version string, not the numeric API version
            // that Info hands out.
            return typeof(V1).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()!.InformationalVersion;
        }

        public void Lint(PluginV1.ISandbox sandbox, ITree parameter) {
        }

        public void Run(PluginV1.ISandbox sandbox, ITree parameter)
        {
            sandbox.GetLoggingManager().Debug3(ILogging.channelDefault, $"run plugin {GetName()}, version {GetVersion()} with parameter: \n{parameter.Map}");
            Lint(sandbox, parameter);

            // The string form of the "message" element is logged on the default channel.
            sandbox.GetLoggingManager().Info(ILogging.channelDefault, parameter.GetElement("message").ToString());
        }
    }

    public class V2 : PluginV2.IPlugin {
        private string logChannel = ILogging.channelDefault;

        public string GetName()
        {
            return typeof(V2).Assembly.GetName().Name!;
        }

        public string GetVersion()
        {
            return typeof(V2).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()!.InformationalVersion;
        }

        public ITree LintPlugin(string name, ITree parameter)
        {
            throw new System.NotSupportedException("Lint is not supported by this plugin.");
        }

        /// <summary>
        /// This is implemented explicitly, so it can only be called through the PluginV2.IPlugin
        /// interface.
        /// </summary>
        ITree PluginV2.IPlugin.Lint(PluginV2.ISandbox sandbox, ITree parameter)
        {
            throw new System.NotSupportedException("Lint is not supported by this plugin.");
        }

        ITree PluginV2.IPlugin.Run(PluginV2.ISandbox sandbox, ITree parameter) {
            IFile fio = sandbox.NewFio();
            // "return" starts at 1 and becomes 0 only after the message is logged, so 0 marks a
            // finished run.
            fio.Tree.SetElement("return", 1);
            sandbox.GetLoggingManager().Debug3(logChannel, $"run plugin {GetName()}, version {GetVersion()} with parameter: \n{parameter.Map}");

            sandbox.GetLoggingManager().Info(logChannel, parameter.GetElement("message").ToString());
            fio.Tree.SetElement("return", 0);
            return fio.Tree;
        }
    }
}
