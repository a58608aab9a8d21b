/*
 * Implements the command library: each public command sets up file and console logging, checks its
 * preconditions, loads a cluster description from YAML and hands it to a worker class (Apply,
 * Change, Drain, Uncordon, Upgrade or Status), whose integer result it returns. Apply reads a user
 * file and upgrades it one step at a time from any alpha v1 to v4 schema to v5 through
 * ModelConverter. It then fills defaults with setDefaults and runs the apply while a background
 * thread redraws progress. Drain, Uncordon and Upgrade instead read the newest timestamped state
 * file under kubeopsroot, chosen with GetFileTimestamp, and confirm the target with
 * checkExistance. All commands share the logger and the two roots resolved once in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Resources;
using System.Reflection;
using System.Collections;
using Kubeops.DralaVio.Lib;
using KubeOps.Kosi.KosiLib;
using Kubeops.DralaVio.Lib.Interfaces;
using YamlDotNet.Serialization;
using Newtonsoft.Json;
using System.Dynamic;
using System.Runtime.InteropServices;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Fio;

namespace Kubeops.DralaVio.Lib
{
  /// <summary>
  /// Per-instance state is the two roots, the log level, the apply-completion flag and the model
  /// last loaded by Status. _configCompleted is never set back to false in the shown code, so it
  /// stays true after the first Apply on an instance.
  /// </summary>
  public class KubeOpsLib : IKubeops
  {

    /// <summary>
    /// Set in Apply's finally block once ApplyConfig returns or throws. The progress thread polls
    /// it between sleeps to know when to stop.
    /// </summary>
    private bool _configCompleted;
    /// <summary>
    /// Taken from LoggingManager.Instance in the constructor. Every channel and observer in this
    /// class is added to that shared instance.
    /// </summary>
    private ILogging Log;
    /// <summary>
    /// Both roots come from SetKubeOpsRoot.SetKubeopsroot at construction. kubeopsroot holds the
    /// log files, the kosi and plugins folders and the dralavio state files, and setDefaults copies
    /// both roots into every model it builds.
    /// </summary>
    private string kubeopsroot;
    private string limaroot;
    /// <summary>
    /// Name of the file channel, used for most command messages; user-facing errors are also
    /// written to "console".
    /// </summary>
    private const string logChannel = "file";
    private string DralaVioVersion;
    private IList<string> nodeList;
    /// <summary>
    /// Level given to every channel added by CleanupAndAddDralavioChannel; SetLogLevel replaces it.
    /// </summary>
    LoggingLevel myLogLevel;
    /// <summary>
    /// Filled only by Status from the newest state file, which then reads its ClusterName.
    /// </summary>
    private DralavioModel dralavioModel;



    public int serial { get; set; }

    /// <summary>
    /// Resolves the roots and reads the assembly's informational version once. The ?. makes the
    /// version null when the attribute is absent, and Version then prints only the "KubeOps
    /// DralaVio " prefix.
    /// </summary>
    public KubeOpsLib(LoggingLevel loglevel)
    {
      this.Log = LoggingManager.Instance;
      this.myLogLevel = loglevel;
      (this.kubeopsroot, this.limaroot) = SetKubeOpsRoot.SetKubeopsroot();
      this.nodeList = new List<string>();
      this.DralaVioVersion = typeof(KubeOpsLib).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
    }

    /// <summary>
    /// Matches the enum name case-insensitively, so "debug3" and "Debug3" give the same level, and
    /// a name that matches nothing makes Enum.Parse throw. Null or empty input leaves the level
    /// unchanged. Only the file channel is updated at once. The other channels take the new level
    /// when SetLogging adds them, so this must run before SetLogging to affect them.
    /// </summary>
    public void SetLogLevel(string logLevel)
    {
      if (!String.IsNullOrEmpty(logLevel))
      {
        this.myLogLevel = (LoggingLevel)Enum.Parse(typeof(LoggingLevel), logLevel, ignoreCase: true);
        this.Log.SetLogLevel(logChannel, this.myLogLevel);
      }
    }
    /// <summary>
    /// Each call starts a new log file under kubeopsroot, named by the current second, and points
    /// every listed channel at it; it then adds a "console" channel with user output. Every command
    /// calls it first, so the folders exist before any file work. Two calls within the same second
    /// share one file name.
    /// </summary>
    public void SetLogging()
    {
      CreateDirectories(kubeopsroot);


      // Stamped to the second, for example dralavio_log_yyyyMMdd_HHmmss.txt.
      string logFileName = $"dralavio_log_{DateTime.Now:yyyyMMdd_HHmmss}.txt";

      string logFilePath = System.IO.Path.Combine(kubeopsroot, logFileName);


      // The file channel gets a file observer here and is then passed through the cleanup call
      // below like the other channels.
      this.Log.AddChannelObserver(logChannel, new CustomObserverFile(logFilePath));

      // Only the channels named in these calls are pointed at this log file.
      CleanupAndAddDralavioChannel("default", logFilePath);
      CleanupAndAddDralavioChannel("kosi", logFilePath);
      CleanupAndAddDralavioChannel("push", logFilePath);
      CleanupAndAddDralavioChannel("pull", logFilePath);
      CleanupAndAddDralavioChannel("install", logFilePath);
      CleanupAndAddDralavioChannel("update", logFilePath);
      CleanupAndAddDralavioChannel("delete", logFilePath);
      CleanupAndAddDralavioChannel("network", logFilePath);
      CleanupAndAddDralavioChannel("search", logFilePath);
      CleanupAndAddDralavioChannel("fio", logFilePath);
      CleanupAndAddDralavioChannel(KubeOpsLib.logChannel, logFilePath);


      // Added without a level argument. Its user-output observer carries the "console" messages
      // that the commands use for errors shown to the user.
      this.Log.AddChannel("console");
      this.Log.AddChannelObserver("console", new CustomObserverUserOutput());
    }


    /// <summary>
    /// Adds the channel at the current level and asks the logger to drop the stock stdout, stderr,
    /// user-output and JSON observers and any file observer for this path. It then attaches one
    /// file observer for the path. Removal is requested with freshly built observer objects.
    /// </summary>
    public void CleanupAndAddDralavioChannel(string channelname, string logFilePath)
    {
      // CLEAN UP DEFAULT OBSERVERS

      this.Log.AddChannel(channelname, this.myLogLevel);

      this.Log.RemoveChannelObserver(channelname, new DefaultObserverStdout());
      this.Log.RemoveChannelObserver(channelname, new DefaultObserverStderr());
      this.Log.RemoveChannelObserver(channelname, new DefaultObserverUserOutput());
      this.Log.RemoveChannelObserver(channelname, new DefaultObserverJsonStdout());
      this.Log.RemoveChannelObserver(channelname, new DefaultObserverJsonFile(logFilePath));
      this.Log.RemoveChannelObserver(channelname, new CustomObserverFile(logFilePath));

      this.Log.AddChannelObserver(channelname, new CustomObserverFile(logFilePath));


    }


    /// <summary>
    /// Sets up logging so the console channel exists, prints the assembly version, and always
    /// returns 0.
    /// </summary>
    public int Version()
    {
      this.SetLogging();
      this.Log.Info("console", "KubeOps DralaVio " + this.DralaVioVersion, false);
      return 0;
    }

    /// <summary>
    /// Returns 1 for a missing file or a failed podman, KOSI or login check. Returns -1 when the
    /// file cannot be read, has an unknown apiVersion, or lacks required Harbor values. Otherwise
    /// it returns the result of ApplyConfig.
    /// </summary>
    public int Apply(string parameterFile)
    {

      int result;


      this.SetLogging();


      if (!System.IO.File.Exists(parameterFile))
      {
        this.Log.Error("console", "error: the path '" + parameterFile + "' does not exist", false);
        return 1;
      }




      // Built with default settings: a YAML key that the target model has no property for makes
      // Deserialize throw, and the catch below turns that into -1.
      var deserializer = new DeserializerBuilder().Build();

      // One instance per schema. Only those on the path from the file's version up to v5 are
      // replaced, and the rest of Apply uses only the v5 model.
      Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.DralavioModel dralavioModelV1 = new Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.DralavioModel();
      Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV2.DralavioModel dralavioModelV2 = new Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV2.DralavioModel();
      Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3.DralavioModel dralavioModelV3 = new Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3.DralavioModel();
      Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV4.DralavioModel dralavioModelV4 = new Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV4.DralavioModel();
      Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5.DralavioModel dralavioModelV5 = new Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5.DralavioModel();

      // Runs before the KOSI and login checks. Any failed check stops Apply with 1 before the
      // parameter file is parsed.
      int podmanChecker = checkPodman();

      this.Log.Info(KubeOpsLib.logChannel, "checking podman", false);
      if (podmanChecker != 0)
      {
        this.Log.Error(KubeOpsLib.logChannel, "podman is not installed", false);
        return 1;
      }

      this.Log.Info(KubeOpsLib.logChannel, "checking KOSI package installation....", false);
      if (CheckKosiInstallation() != 0)
      {
        this.Log.Error(KubeOpsLib.logChannel, "error: KOSI package is not installed. Installation required.", false);
        this.Log.Error("console", "error: KOSI package is not installed. Installation required.", false);

        return 1;
      }
      this.Log.Info(KubeOpsLib.logChannel, "KOSI package is installed", false);
      this.Log.Info(KubeOpsLib.logChannel, "checking KOSI login...", false);
      // Login is judged only by whether kosi/authentication.yaml exists under kubeopsroot, in the
      // folder CreateDirectories makes during SetLogging. The file's content is not read here.
      if (!System.IO.File.Exists(Path.Combine(kubeopsroot, "kosi/authentication.yaml")))
      {
        this.Log.Error(KubeOpsLib.logChannel, "error: Access denied. Please log in first with correct credentials.", false);
        this.Log.Error("console", "error: Access denied. Please log in first with correct credentials.", false);
        return 1;
      }
      this.Log.Info(KubeOpsLib.logChannel, "KOSI login checked successfully.", false);

      IFile file = new KubeOps.Commons.Fio.File();

      string apiVersion;
      string v2ApiVersion;
      string v3ApiVersion;
      string v4ApiVersion;
      string v5ApiVersion;

      try
      {
        // The file is parsed twice: first through the Fio tree to read apiVersion, then by
        // YamlDotNet into the model type for that version.
        ITree tree = file.Reader.Read(parameterFile);

        apiVersion = tree.GetElement("apiVersion");

        this.Log.Info(KubeOpsLib.logChannel, "apiVersion '" + apiVersion + "' is used.", false);

        // The match is exact and case-sensitive. Each case deserializes into its own schema and
        // then converts upward one version at a time, so a v1 file passes through all four
        // converters and a v5 file through none.
        switch (apiVersion)
        {
          case "kubeops/dralavio/alpha/v1":
            using (var reader = new StreamReader(parameterFile))
            {
              dralavioModelV1 = deserializer.Deserialize<Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.DralavioModel>(reader);
            }

            // The names built here are only used in log messages. For example,
            // "kubeops/dralavio/alpha/v1" with "v3" gives "kubeops/dralavio/alpha/v3".
            v2ApiVersion = VersionChange(apiVersion, "v2");
            this.Log.Debug1(KubeOpsLib.logChannel, $"converting '{apiVersion}' to '{v2ApiVersion}'", false);
            dralavioModelV2 = ModelConverter.ConvertDralavioModelV1ToV2(dralavioModelV1);

            v3ApiVersion = VersionChange(apiVersion, "v3");
            this.Log.Debug1(KubeOpsLib.logChannel, $"converting '{v2ApiVersion}' to '{v3ApiVersion}'", false);
            dralavioModelV3 = ModelConverter.ConvertDralavioModelV2ToV3(dralavioModelV2);

            v4ApiVersion = VersionChange(apiVersion, "v4");
            this.Log.Debug1(KubeOpsLib.logChannel, $"converting '{v3ApiVersion}' to '{v4ApiVersion}'", false);
            dralavioModelV4 = ModelConverter.ConvertDralavioModelV3ToV4(dralavioModelV3);

            v5ApiVersion = VersionChange(apiVersion, "v5");
            this.Log.Debug1(KubeOpsLib.logChannel, $"converting '{v4ApiVersion}' to '{v5ApiVersion}'", false);
            dralavioModelV5 = ModelConverter.ConvertDralavioModelV4ToV5(dralavioModelV4);
            break;
          case "kubeops/dralavio/alpha/v2":
            using (var reader = new StreamReader(parameterFile))
            {
              dralavioModelV2 = deserializer.Deserialize<Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV2.DralavioModel>(reader);
            }

            v3ApiVersion = VersionChange(apiVersion, "v3");
            this.Log.Debug1(KubeOpsLib.logChannel, $"converting '{apiVersion}' to '{v3ApiVersion}'", false);
            dralavioModelV3 = ModelConverter.ConvertDralavioModelV2ToV3(dralavioModelV2);

            v4ApiVersion = VersionChange(apiVersion, "v4");
            this.Log.Debug1(KubeOpsLib.logChannel, $"converting '{v3ApiVersion}' to '{v4ApiVersion}'", false);
            dralavioModelV4 = ModelConverter.ConvertDralavioModelV3ToV4(dralavioModelV3);

            v5ApiVersion = VersionChange(apiVersion, "v5");
            this.Log.Debug1(KubeOpsLib.logChannel, $"converting '{v4ApiVersion} ' to ' {v5ApiVersion}'", false);
            dralavioModelV5 = ModelConverter.ConvertDralavioModelV4ToV5(dralavioModelV4);
            break;
          case "kubeops/dralavio/alpha/v3":
            using (var reader = new StreamReader(parameterFile))
            {
              dralavioModelV3 = deserializer.Deserialize<Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3.DralavioModel>(reader);
            }

            v4ApiVersion = VersionChange(apiVersion, "v4");
            this.Log.Debug1(KubeOpsLib.logChannel, $"converting '{apiVersion}' to '{v4ApiVersion}'", false);
            dralavioModelV4 = ModelConverter.ConvertDralavioModelV3ToV4(dralavioModelV3);

            v5ApiVersion = VersionChange(apiVersion, "v5");
            this.Log.Debug1(KubeOpsLib.logChannel, $"converting '{v4ApiVersion}' to '{v5ApiVersion}'", false);
            dralavioModelV5 = ModelConverter.ConvertDralavioModelV4ToV5(dralavioModelV4);
            break;
          case "kubeops/dralavio/alpha/v4":
            using (var reader = new StreamReader(parameterFile))
            {
              dralavioModelV4 = deserializer.Deserialize<Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV4.DralavioModel>(reader);
            }

            v5ApiVersion = VersionChange(apiVersion, "v5");
            this.Log.Debug1(KubeOpsLib.logChannel, $"converting '{apiVersion}' to '{v5ApiVersion}'", false);
            dralavioModelV5 = ModelConverter.ConvertDralavioModelV4ToV5(dralavioModelV4);
            break;
          case "kubeops/dralavio/alpha/v5":
            using (var reader = new StreamReader(parameterFile))
            {
              dralavioModelV5 = deserializer.Deserialize<Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5.DralavioModel>(reader);
            }
            break;


          // An unknown or missing apiVersion returns -1 before any default is applied.
          default:
            this.Log.Error(KubeOpsLib.logChannel, "File " + parameterFile + " has an invalid apiVersion: " + apiVersion, false);
            return -1;
        }
      }
      catch (Exception exception)
      {
        // Every failure while reading, deserializing or converting ends here. Only the message is
        // logged, and only to the file channel, not the console.
        this.Log.Error(KubeOpsLib.logChannel, exception.Message, false);
        return -1;
      }

      // setDefaults returns a new v5 model with defaults filled in, so the Harbor checks below see
      // completed values. HarborValues is never null after this call.
      dralavioModelV5 = setDefaults(dralavioModelV5);

      // With Harbor enabled, both a password and an external URL are required. Either one missing
      // returns -1 before anything is applied.
      if (dralavioModelV5.Harbor == true && string.IsNullOrEmpty(dralavioModelV5.HarborValues.Harborpass))
      {
        this.Log.Error(KubeOpsLib.logChannel, "harbor password not set! please set a harbor password", false);
        return -1;
      }
      if (dralavioModelV5.Harbor == true && string.IsNullOrEmpty(dralavioModelV5.HarborValues.ExternalUrl))
      {
        this.Log.Error(KubeOpsLib.logChannel, "harbor external url not set! please set a harbor external url", false);
        return -1;
      }

      Apply KubeCtlApply = new Apply(dralavioModelV5, Log);
      // The progress output reads the newest state file into its own Apply, not into the one at
      // work.
      Apply progressApply = new Apply(dralavioModelV5, Log);

      // ApplyConfig receives a map from channel name to level. Here the file channel is mapped to
      // Debug3 in both branches of the Debug test.
      Dictionary<string, int> channelsToZero = new Dictionary<string, int>();



      // Debug is a string. Convert.ToBoolean accepts only "true" or "false" in any letter case and
      // throws FormatException for other text; this call lies outside the try above.
      if (Convert.ToBoolean(dralavioModelV5.Debug))
      {
        channelsToZero.Add(KubeOpsLib.logChannel, (int)LoggingLevel.Debug3);
      }
      else
      {
        channelsToZero.Add(KubeOpsLib.logChannel, (int)LoggingLevel.Debug3);
      }


      // Start a new thread to continuously print new lines
      StringBuilder buffer = new StringBuilder();
      // bufferLock guards buffer inside the printing thread. resultLock is taken only around the
      // apply call on this thread.
      object bufferLock = new object();
      object resultLock = new object();
      // Set by the printing thread when its loop ends. Apply waits on it only after a successful
      // apply.
      ManualResetEvent configCompletedEvent = new ManualResetEvent(false);


      // Every 30 seconds it reads the newest progress into a fresh StringBuilder, clears the
      // console and redraws that text under a "Preparing the Platform" line whose dots cycle. The
      // flag is tested only between sleeps, so after the apply ends the thread can take up to 30
      // seconds to leave the loop and set the event.
      Thread printingThread = new Thread(() =>
      {

        int dotCount = 0;
        var previousDots = 0;
        // The loop ends when _configCompleted is set, once the apply has returned.
        while (!_configCompleted)
        {

          StringBuilder sb = new StringBuilder();

          progressApply.ApplyOutput(sb);
          // dotCount runs 1, 2, …, 10 and then back to 1: at 10 it is reset to 0 and incremented
          // straight away.
          if (dotCount == 10) { dotCount = 0; }
          dotCount++;

          string currentOutput = "Preparing the Platform" + new String('.', dotCount);
          // Padding example: with ten dots the line is 22 + 10 = 32 characters, and the next pass
          // with one dot has 23. So 32 − 23 = 9 spaces are appended to cover the old dots. When
          // the line grows, Math.Max keeps the count at 0.
          int currentDots = currentOutput.Length;
          int dotsDifferent = Math.Max(previousDots - currentDots, 0);
          string spaces = new string(' ', dotsDifferent);

          // Lock the buffer before modification
          lock (bufferLock)
          {
            // Clear the buffer and append the new content
            buffer.Clear();
            buffer.Append(sb);
            buffer.AppendLine();
            buffer.Append(currentOutput);
            buffer.Append(spaces);
            // Update preious dots length
            previousDots = currentDots;
          }

          // Each pass replaces the whole screen with the buffer. Trim drops the padding and any
          // leading blank lines before writing.
          Console.Clear();
          // Set cursor position to top-left
          Console.SetCursorPosition(0, 0);
          Console.WriteLine(buffer.ToString().Trim());
          // Wait for 30 seconds before printing the next set of lines
          Thread.Sleep(30000);
        }
        configCompletedEvent.Set();
        return;
      });
      // Start the printing thread; in the background, so it never keeps the process alive
      printingThread.IsBackground = true;
      printingThread.Start();

      // ApplyConfig runs on this thread. The finally sets _configCompleted even when ApplyConfig
      // throws, so the printing loop still ends, and the exception then leaves Apply.
      lock (resultLock)
      {
        try
        {
          result = KubeCtlApply.ApplyConfig(dralavioModelV5, channelsToZero);
        }
        finally
        {
          _configCompleted = true;
        }
      }

      // Only a successful apply waits for the printing thread to finish its last sleep and exit.
      // On failure Apply returns at once, and the background thread does not hold the process
      // open.
      if (result == 0)
      {
        configCompletedEvent.WaitOne();
      }

      return result;


    }

    /// <summary>
    /// Replaces only the last '/'-separated segment. "kubeops/dralavio/alpha/v2" with "v5" gives
    /// "kubeops/dralavio/alpha/v5". A string with no '/' is replaced entirely.
    /// </summary>
    public string VersionChange(string currentApiVersion, string desiredApiVersion)
    {




      // A null currentApiVersion makes Split throw.
      string[] apiVersionParts = currentApiVersion.Split('/');

      apiVersionParts[apiVersionParts.Length - 1] = desiredApiVersion;

      // Join the parts of the API version using '/'
      string apiVersion = string.Join("/", apiVersionParts);

      return apiVersion;

    }
    /// <summary>
    /// Builds a fresh v5 model instead of editing the input, but Zones and every *Values object are
    /// taken by reference. The node and namespace defaults below therefore also change the caller's
    /// objects. Empty or null strings get the defaults shown. The roots always come from this
    /// instance, and ApiVersion is always v5.
    /// </summary>
    public DralavioModel setDefaults(DralavioModel userDralavioModel)
    {



      DralavioModel dralavioModel = new DralavioModel();

      dralavioModel.ApiVersion = "kubeops/dralavio/alpha/v5";
      dralavioModel.ImagePullRegistry = userDralavioModel.ImagePullRegistry;
      dralavioModel.LocalRegistry = userDralavioModel.LocalRegistry;
      dralavioModel.ClusterName = userDralavioModel.ClusterName;
      dralavioModel.ClusterUser = userDralavioModel.ClusterUser;
      dralavioModel.KubernetesVersion = userDralavioModel.KubernetesVersion;
      dralavioModel.MasterIp = userDralavioModel.MasterIp;
      dralavioModel.Firewall = string.IsNullOrEmpty(userDralavioModel.Firewall) ? "nftables" : userDralavioModel.Firewall;
      dralavioModel.PluginNetwork = string.IsNullOrEmpty(userDralavioModel.PluginNetwork) ? "calico" : userDralavioModel.PluginNetwork;
      dralavioModel.ContainerRuntime = string.IsNullOrEmpty(userDralavioModel.ContainerRuntime) ? "containerd" : userDralavioModel.ContainerRuntime;
      dralavioModel.LimaRoot = this.limaroot;
      dralavioModel.KubeOpsRoot = this.kubeopsroot;
      dralavioModel.ClusterOs = string.IsNullOrEmpty(userDralavioModel.ClusterOs) ? "Red Hat Enterprise Linux" : userDralavioModel.ClusterOs;
      // ClusterUser was copied above and is overwritten with "root" here when empty. The node loop
      // below uses this final value.
      dralavioModel.ClusterUser = string.IsNullOrEmpty(userDralavioModel.ClusterUser) ? "root" : userDralavioModel.ClusterUser;
      dralavioModel.UseInsecureRegistry = string.IsNullOrEmpty(userDralavioModel.UseInsecureRegistry) ? "false" : userDralavioModel.UseInsecureRegistry;
      dralavioModel.IgnoreFirewallError = string.IsNullOrEmpty(userDralavioModel.IgnoreFirewallError) ? "false" : userDralavioModel.IgnoreFirewallError;
      dralavioModel.ServiceSubnet = string.IsNullOrEmpty(userDralavioModel.ServiceSubnet) ? "192.168.128.0/17" : userDralavioModel.ServiceSubnet;
      dralavioModel.PodSubnet = string.IsNullOrEmpty(userDralavioModel.PodSubnet) ? "192.168.0.0/17" : userDralavioModel.PodSubnet;
      // Debug defaults to "true" and LogLevel to "vvvvv". Apply later reads Debug through
      // Convert.ToBoolean.
      dralavioModel.Debug = string.IsNullOrEmpty(userDralavioModel.Debug) ? "true" : userDralavioModel.Debug;
      dralavioModel.LogLevel = string.IsNullOrEmpty(userDralavioModel.LogLevel) ? "vvvvv" : userDralavioModel.LogLevel;
      dralavioModel.SystemCpu = string.IsNullOrEmpty(userDralavioModel.SystemCpu) ? "200m" : userDralavioModel.SystemCpu;
      dralavioModel.SystemMemory = string.IsNullOrEmpty(userDralavioModel.SystemMemory) ? "200Mi" : userDralavioModel.SystemMemory;
      dralavioModel.Sudo = string.IsNullOrEmpty(userDralavioModel.Sudo) ? "true" : userDralavioModel.Sudo;
      dralavioModel.TmpCopyDir = string.IsNullOrEmpty(userDralavioModel.TmpCopyDir) ? "/tmp" : userDralavioModel.TmpCopyDir;
      dralavioModel.RpmServer = string.IsNullOrEmpty(userDralavioModel.RpmServer) ? "local" : userDralavioModel.RpmServer;
      dralavioModel.createCluster = string.IsNullOrEmpty(userDralavioModel.createCluster) ? "true" : userDralavioModel.createCluster;
      dralavioModel.UpdateRegistry = string.IsNullOrEmpty(userDralavioModel.UpdateRegistry) ? "true" : userDralavioModel.UpdateRegistry;
      dralavioModel.AuditLogPath = string.IsNullOrEmpty(userDralavioModel.AuditLogPath) ? "/var/kubernetes" : userDralavioModel.AuditLogPath;

      // The zone list is shared with the input, not copied.
      dralavioModel.Zones = userDralavioModel.Zones;

      // Zones must not be null, and neither may each zone's Nodes, or the loop throws; null Master
      // or Worker lists are skipped. Only null node fields are filled. An empty-string User, for
      // example, is kept, unlike the model-level fields above, where an empty string counts as
      // unset.
      foreach (Zone zones in userDralavioModel.Zones)
      {

        if (zones.Nodes.Master != null)
        {
          foreach (Master master in zones.Nodes.Master)
          {
            if (master.User == null)
            {
              master.User = dralavioModel.ClusterUser;
            }
            if (master.systemCPU == null)
            {
              master.systemCPU = dralavioModel.SystemCpu;
            }
            if (master.systemMemory == null)
            {
              master.systemMemory = dralavioModel.SystemMemory;
            }
          }
        }
        if (zones.Nodes.Worker != null)
        {
          foreach (Worker worker in zones.Nodes.Worker)
          {
            if (worker.User == null)
            {
              worker.User = dralavioModel.ClusterUser;
            }
            if (worker.systemCPU == null)
            {
              worker.systemCPU = dralavioModel.SystemCpu;
            }
            if (worker.systemMemory == null)
            {
              worker.systemMemory = dralavioModel.SystemMemory;
            }
          }
        }
      }

      // Each component flag ends up true only when the user's value is true; any other value gives
      // false.
      dralavioModel.RookCeph = userDralavioModel.RookCeph == true;
      dralavioModel.Harbor = userDralavioModel.Harbor == true;
      dralavioModel.Opensearch = userDralavioModel.Opensearch == true;
      dralavioModel.OpensearchDashboards = userDralavioModel.OpensearchDashboards == true;
      dralavioModel.Logstash = userDralavioModel.Logstash == true;
      dralavioModel.Filebeat = userDralavioModel.Filebeat == true;
      dralavioModel.Prometheus = userDralavioModel.Prometheus == true;
      dralavioModel.Opa = userDralavioModel.Opa == true;
      dralavioModel.KubeOpsDashboard = userDralavioModel.KubeOpsDashboard == true;
      dralavioModel.Certman = userDralavioModel.Certman == true;
      dralavioModel.Ingress = userDralavioModel.Ingress == true;
      dralavioModel.Keycloak = userDralavioModel.Keycloak == true;
      dralavioModel.Velero = userDralavioModel.Velero == true;
      dralavioModel.NameSpace = userDralavioModel.NameSpace;
      // StorageClass defaults to "rook-cephfs" whether or not RookCeph is enabled.
      dralavioModel.StorageClass = string.IsNullOrEmpty(userDralavioModel.StorageClass) ? "rook-cephfs" : userDralavioModel.StorageClass;
      dralavioModel.RookValues = userDralavioModel.RookValues;
      dralavioModel.HarborValues = userDralavioModel.HarborValues;
      dralavioModel.FilebeatValues = userDralavioModel.FilebeatValues;
      dralavioModel.PrometheusValues = userDralavioModel.PrometheusValues;
      dralavioModel.LogstashValues = userDralavioModel.LogstashValues;
      dralavioModel.OpenSearchValues = userDralavioModel.OpenSearchValues;
      dralavioModel.OpenSearchDashboardValues = userDralavioModel.OpenSearchDashboardValues;
      dralavioModel.OpaValues = userDralavioModel.OpaValues;
      dralavioModel.KubeOpsDashboardValues = userDralavioModel.KubeOpsDashboardValues;
      dralavioModel.CertmanValues = userDralavioModel.CertmanValues;
      dralavioModel.IngressValues = userDralavioModel.IngressValues;
      dralavioModel.KeycloakValues = userDralavioModel.KeycloakValues;
      dralavioModel.VeleroValues = userDralavioModel.VeleroValues;


      // Ceph Pre-Check
      if (dralavioModel.RookValues == null)
      {
        // Every component's values block follows the same rule. A missing block is created with
        // only its Namespace set, and an existing block with a null Namespace gets the default,
        // while an empty-string Namespace is kept. Filebeat, Logstash, OpenSearch and its
        // dashboards share "logging"; Prometheus and the KubeOps dashboard share "monitoring".
        dralavioModel.RookValues = new RookValues();
        dralavioModel.RookValues.Namespace = "rook-ceph";
      }
      else
      {
        if (dralavioModel.RookValues.Namespace == null)
        {
          dralavioModel.RookValues.Namespace = "rook-ceph";
        }
      }

      // Harbor Pre-Check

      if (dralavioModel.HarborValues == null)
      {
        dralavioModel.HarborValues = new HarborValues();
        dralavioModel.HarborValues.Namespace = "harbor";
      }
      else
      {
        if (dralavioModel.HarborValues.Namespace == null)
        {
          dralavioModel.HarborValues.Namespace = "harbor";
        }
      }


      // Filebeat Pre-Check
      if (dralavioModel.FilebeatValues == null)
      {
        dralavioModel.FilebeatValues = new FilebeatValues();
        dralavioModel.FilebeatValues.Namespace = "logging";
      }
      else
      {
        if (dralavioModel.FilebeatValues.Namespace == null)
        {
          dralavioModel.FilebeatValues.Namespace = "logging";
        }
      }

      // Logstash Pre-Check
      if (dralavioModel.LogstashValues == null)
      {
        dralavioModel.LogstashValues = new LogtashValues();
        dralavioModel.LogstashValues.Namespace = "logging";
      }
      else
      {
        if (dralavioModel.LogstashValues.Namespace == null)
        {
          dralavioModel.LogstashValues.Namespace = "logging";
        }
      }

      // OpenSearch Pre-Check
      if (dralavioModel.OpenSearchValues == null)
      {
        dralavioModel.OpenSearchValues = new OpenSearchValues();
        dralavioModel.OpenSearchValues.Namespace = "logging";
      }
      else
      {
        if (dralavioModel.OpenSearchValues.Namespace == null)
        {
          dralavioModel.OpenSearchValues.Namespace = "logging";
        }
      }

      // OpenSearch-Dashboards Pre-Check
      if (dralavioModel.OpenSearchDashboardValues == null)
      {
        dralavioModel.OpenSearchDashboardValues = new OpenSearchDashboardValues();
        dralavioModel.OpenSearchDashboardValues.Namespace = "logging";
      }
      else
      {
        if (dralavioModel.OpenSearchDashboardValues.Namespace == null)
        {
          dralavioModel.OpenSearchDashboardValues.Namespace = "logging";
        }
      }


      // Prometheus Pre-Check
      if (dralavioModel.PrometheusValues == null)
      {
        dralavioModel.PrometheusValues = new PrometheusValues();
        dralavioModel.PrometheusValues.Namespace = "monitoring";
      }
      else
      {
        if (dralavioModel.PrometheusValues.Namespace == null)
        {
          dralavioModel.PrometheusValues.Namespace = "monitoring";
        }
      }

      // Dashboard PreCheck
      if (dralavioModel.KubeOpsDashboardValues == null)
      {
        dralavioModel.KubeOpsDashboardValues = new KubeOpsDashboardValues();
        // This values type names its field nameSpace rather than Namespace.
        dralavioModel.KubeOpsDashboardValues.nameSpace = "monitoring";
      }
      else
      {
        if (dralavioModel.KubeOpsDashboardValues.nameSpace == null)
        {
          dralavioModel.KubeOpsDashboardValues.nameSpace = "monitoring";
        }
      }

      // OPA Pre-Check
      if (dralavioModel.OpaValues == null)
      {
        dralavioModel.OpaValues = new OpaValues();
        dralavioModel.OpaValues.Namespace = "gatekeeper-system";
      }
      else
      {
        if (dralavioModel.OpaValues.Namespace == null)
        {
          dralavioModel.OpaValues.Namespace = "gatekeeper-system";
        }
      }

      // certmanager Pre-Check
      if (dralavioModel.CertmanValues == null)
      {
        dralavioModel.CertmanValues = new CertmanValues();
        dralavioModel.CertmanValues.Namespace = "cert-manager";
      }
      else
      {
        if (dralavioModel.CertmanValues.Namespace == null)
        {
          dralavioModel.CertmanValues.Namespace = "cert-manager";
        }
      }

      // ingress Pre-Check
      if (dralavioModel.IngressValues == null)
      {
        dralavioModel.IngressValues = new IngressValues();
        dralavioModel.IngressValues.Namespace = "ingress";
      }
      else
      {
        if (dralavioModel.IngressValues.Namespace == null)
        {
          dralavioModel.IngressValues.Namespace = "ingress";
        }
      }

      // Keycloak Pre-Check
      if (dralavioModel.KeycloakValues == null)
      {
        dralavioModel.KeycloakValues = new KeycloakValues();
        dralavioModel.KeycloakValues.Namespace = "keycloak";
      }
      else
      {
        if (dralavioModel.KeycloakValues.Namespace == null)
        {
          dralavioModel.KeycloakValues.Namespace = "keycloak";
        }
      }

      // Velero Pre-Check

      if (dralavioModel.VeleroValues == null)
      {
        dralavioModel.VeleroValues = new VeleroValues();
        dralavioModel.VeleroValues.Namespace = "velero";
      }
      else
      {
        if (dralavioModel.VeleroValues.Namespace == null)
        {
          dralavioModel.VeleroValues.Namespace = "velero";
        }
      }

      return dralavioModel;
    }

    /// <summary>
    /// Works on two alpha v1 models and compares node IP addresses only. It logs a warning for each
    /// control plane or worker address present in currentState but missing from desiredState, and
    /// removes nothing. Every zone needs non-null Master and Worker lists, since they are iterated
    /// without checks. A node moved from worker to master is reported as a missing worker, and a
    /// renamed node with the same address raises no warning.
    /// </summary>
    public void CheckDeletedNodes(Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.DralavioModel currentState, Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.DralavioModel desiredState)
    {




      List<string> oldmasterList = new List<string>();
      List<string> oldworkerList = new List<string>();
      List<string> newmasterList = new List<string>();
      List<string> newworkerList = new List<string>();

      foreach (Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.Zone oldZone in currentState.Zones)
      {
        Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.Nodes oldNodes = oldZone.Nodes;
        foreach (Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.Master oldMaster in oldNodes.Master)
        {
          oldmasterList.Add(oldMaster.IpAdress);
        }
        foreach (Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.Worker oldWorker in oldNodes.Worker)
        {
          oldworkerList.Add(oldWorker.IpAdress);
        }


      }

      foreach (Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.Zone newZone in desiredState.Zones)
      {
        Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.Nodes newNodes = newZone.Nodes;
        foreach (Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.Master newMaster in newNodes.Master)
        {
          newmasterList.Add(newMaster.IpAdress);
        }
        foreach (Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.Worker newWorker in newNodes.Worker)
        {
          newworkerList.Add(newWorker.IpAdress);
        }


      }




      foreach (string oldmaster in oldmasterList)
      {
        if (!newmasterList.Contains(oldmaster))
        {
          this.Log.Warning(logChannel, " control plane  node " + oldmaster + " is not anymore in desired state, but it will not be deleted. if you want to remove it, you need to do it manually with the lima software", false);
        }
      }

      foreach (string oldworker in oldworkerList)
      {
        if (!newworkerList.Contains(oldworker))
        {
          this.Log.Warning(logChannel, " worker  node " + oldworker + " is not anymore in desired state, but it will not be deleted. if you want to remove it, you need to do it manually with the lima software", false);
        }
      }

    }

    /// <summary>
    /// Runs the same podman and KOSI checks as Apply, but not the login check. It then passes this
    /// library to Change.Registry and returns that call's result.
    /// </summary>
    public int ChangeRegistry(string parameterFile, string registry, string targetRegistry)
    {
      this.SetLogging();


      int podmanChecker = checkPodman();
      if (podmanChecker != 0)
      {
        this.Log.Error(KubeOpsLib.logChannel, "podman is not installed", false);
        return 1;
      }

      if (CheckKosiInstallation() != 0)
      {
        this.Log.Error(KubeOpsLib.logChannel, "KOSI package is not installed. Installation required.", false);
        return 1;
      }

      Change change = new Change(Log);
      return change.Registry(parameterFile, registry, targetRegistry, this);
    }
    /// <summary>
    /// Creates kubeopsroot/kosi and kubeopsroot/plugins, along with any missing parent folders, and
    /// leaves existing folders as they are. SetLogging calls it first, so kubeopsroot exists before
    /// the log file is written there.
    /// </summary>
    public void CreateDirectories(string kubeopsroot)
    {
      string kosiDirectoryPath = Path.Combine(kubeopsroot, "kosi");
      // Check if the directory exists
      if (!Directory.Exists(kosiDirectoryPath))
      {
        // If not, create the directory and its parent directories
        Directory.CreateDirectory(kosiDirectoryPath);
      }
      string pluginDirectory = Path.Combine(kubeopsroot, "plugins");
      // Check if the directory exists
      if (!Directory.Exists(pluginDirectory))
      {
        // If not, create the directory and its parent directories
        Directory.CreateDirectory(pluginDirectory);
      }




    }


    /// <summary>
    /// Takes "resource/target"; for example "node/worker1" gives resource "node" and target
    /// "worker1". "node" alone or "node/" returns 1. In "zone/a/b" the target is "a", and "b" is
    /// only checked for being non-empty.
    /// </summary>
    public int Drain(string argument)
    {
      SetLogging();




      string[] arguments = argument.Split('/');

      if (arguments.Length < 2)
      {
        this.Log.Error("console", "'" + argument + "' is not a valid argument!", false);
        this.Log.Error("default", "not enough arguments for command", false);
        return 1;
      }
      if (String.IsNullOrEmpty(arguments.Last()))
      {
        this.Log.Error("console", "'" + argument + "' is not a valid argument!", false);

        return 1;
      }

      string resource = arguments[0];
      string draintarget = arguments[1];

      // Prefers timestamped state files and falls back to the plain dralavio.yaml only when there
      // are none. The newest file is chosen by the timestamp in its name, not by file time.
      string[] files = Directory.GetFiles(kubeopsroot, "dralavio_2*.yaml");
      if (files.Length == 0)
      {
        files = Directory.GetFiles(kubeopsroot, "dralavio.yaml");
      }
      if (files.Length == 0)
      {
        Log.Error(logChannel, "there is no old dralavio.yaml file in " + this.kubeopsroot, false);
        return 1;
      }

      // The newest file is chosen by the timestamp in its name. The plain dralavio.yaml has none
      // and sorts as DateTime.MinValue, which matters only when it is the only candidate.
      string oldYamlfile = files.OrderByDescending(GetFileTimestamp).FirstOrDefault();

      this.Log.Debug1(logChannel, "file " + oldYamlfile + " will be changed ", false);

      DralavioModel olddralavioModel = new DralavioModel();
      var deserializer = new DeserializerBuilder().Build();

      using (var reader = new StreamReader(oldYamlfile))
      {
        olddralavioModel = deserializer.Deserialize<Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5.DralavioModel>(reader);
      }

      // Only this loaded copy is changed: cluster creation, registry update and every component
      // flag are switched off before it goes to Drain. The file on disk is not rewritten here.
      olddralavioModel.createCluster = "false";
      olddralavioModel.UpdateRegistry = "false";
      olddralavioModel.RookCeph = false;
      olddralavioModel.Harbor = false;
      olddralavioModel.Opensearch = false;
      olddralavioModel.OpensearchDashboards = false;
      olddralavioModel.Logstash = false;
      olddralavioModel.Filebeat = false;
      olddralavioModel.Prometheus = false;
      olddralavioModel.Opa = false;
      olddralavioModel.KubeOpsDashboard = false;
      olddralavioModel.Certman = false;
      olddralavioModel.Ingress = false;
      olddralavioModel.Keycloak = false;
      olddralavioModel.Velero = false;

      // checkExistance logs its own console error on a miss, so an unknown target prints two error
      // lines.
      var existence = checkExistance(olddralavioModel, resource, draintarget);
      if (existence != 0)
      {
        this.Log.Error("console", resource + " '" + draintarget + "' does not exist in existing dralavio.yaml file", false);
        return 1;
      }



      // Drain receives the chosen file's path, the root and the adjusted model.
      var drain = new Drain(this.Log, oldYamlfile, this.kubeopsroot, olddralavioModel);

      // Resource names are case-sensitive. checkExistance has already returned 1 for any resource
      // other than these three.
      switch (resource)
      {
        case "cluster":
          return drain.Cluster(draintarget);
        case "zone":
          return drain.Zone(draintarget);
        case "node":
          return drain.Node(draintarget);
        default:
          this.Log.Error(logChannel, "The given resource '" + resource + "' is not defined", false);
          break;
      }
      return 0;
    }
    /// <summary>
    /// Follows Drain step for step: the same argument parsing, the same choice of the newest state
    /// file, the same flags cleared on the loaded model and the same existence check. The model
    /// then goes to Uncordon instead.
    /// </summary>
    public int Uncordon(string argument)
    {
      SetLogging();




      string[] arguments = argument.Split('/');

      if (arguments.Length < 2)
      {
        this.Log.Error("console", "'" + argument + "' is not a valid argument!", false);
        this.Log.Error("default", "not enough arguments for command", false);
        return 1;
      }
      if (String.IsNullOrEmpty(arguments.Last()))
      {
        this.Log.Error("console", "'" + argument + "' is not a valid argument!", false);

        return 1;
      }

      string resource = arguments[0];
      string uncordontarget = arguments[1];

      string[] files = Directory.GetFiles(kubeopsroot, "dralavio_2*.yaml");
      if (files.Length == 0)
      {
        files = Directory.GetFiles(kubeopsroot, "dralavio.yaml");
      }
      if (files.Length == 0)
      {
        Log.Error(logChannel, "there is no old dralavio.yaml file in " + this.kubeopsroot, false);
        return 1;
      }

      string oldYamlfile = files.OrderByDescending(GetFileTimestamp).FirstOrDefault();

      this.Log.Debug1(logChannel, "file " + oldYamlfile + " will be changed ", false);

      DralavioModel olddralavioModel = new DralavioModel();
      var deserializer = new DeserializerBuilder().Build();

      using (var reader = new StreamReader(oldYamlfile))
      {
        olddralavioModel = deserializer.Deserialize<Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5.DralavioModel>(reader);
      }

      olddralavioModel.createCluster = "false";
      olddralavioModel.UpdateRegistry = "false";
      olddralavioModel.RookCeph = false;
      olddralavioModel.Harbor = false;
      olddralavioModel.Opensearch = false;
      olddralavioModel.OpensearchDashboards = false;
      olddralavioModel.Logstash = false;
      olddralavioModel.Filebeat = false;
      olddralavioModel.Prometheus = false;
      olddralavioModel.Opa = false;
      olddralavioModel.KubeOpsDashboard = false;
      olddralavioModel.Certman = false;
      olddralavioModel.Ingress = false;
      olddralavioModel.Keycloak = false;
      olddralavioModel.Velero = false;

      var existence = checkExistance(olddralavioModel, resource, uncordontarget);
      if (existence != 0)
      {
        this.Log.Error("console", resource + " '" + uncordontarget + "' does not exist in existing dralavio.yaml file", false);
        return 1;
      }

      var uncordon = new Uncordon(this.Log, oldYamlfile, this.kubeopsroot, olddralavioModel);

      switch (resource)
      {
        case "cluster":
          return uncordon.Cluster(uncordontarget);
        case "zone":
          return uncordon.Zone(uncordontarget);
        case "node":
          return uncordon.Node(uncordontarget);
        default:
          this.Log.Error(logChannel, "The given resource '" + resource + "' is not defined", false);
          break;
      }
      return 0;
    }

    /// <summary>
    /// Expects names like dralavio_YYYY_MM_DD_HH_mm_ss.yaml. The text after the last '/' is split
    /// on '_' and parts 1 to 6 are read. With fewer than 7 parts it returns DateTime.MinValue, so
    /// such files sort last. A non-numeric part makes int.Parse throw.
    /// </summary>
    public static DateTime GetFileTimestamp(string fileName)
    {
      // Extract timestamp from the file name
      string[] parts = fileName.Split('/').Last().Split('_');

      if (parts.Length < 7)
      {
        return DateTime.MinValue;
      }

      // parts[0] is the file-name prefix and is not checked, so any name with at least seven '_'
      // parts is read as a timestamp.
      int year = int.Parse(parts[1]);
      int month = int.Parse(parts[2]);
      int day = int.Parse(parts[3]);
      int hours = int.Parse(parts[4]);
      int minutes = int.Parse(parts[5]);
      int seconds = int.Parse(parts[6].Split('.')[0]);

      // An out-of-range part, such as a month of 13, makes the DateTime constructor throw. That
      // exception leaves the OrderByDescending call in the calling command.
      return new DateTime(year, month, day, hours, minutes, seconds);
    }

    /// <summary>
    /// Unlike Drain and Uncordon, it runs the podman and KOSI checks, keeps the component flags
    /// from the state file, and passes kubernetesVersion on to Upgrade. An undefined resource
    /// returns 1 here.
    /// </summary>
    public int Upgrade(string argument, string kubernetesVersion)
    {
      SetLogging();




      string[] arguments = argument.Split('/');

      if (arguments.Length < 2)
      {
        this.Log.Error("console", "'" + argument + "' is not a valid argument!", false);
        this.Log.Error("default", "not enough arguments for command", false);
        return 1;
      }
      if (String.IsNullOrEmpty(arguments.Last()))
      {
        this.Log.Error("console", "'" + argument + "' is not a valid argument!", false);

        return 1;
      }

      string resource = arguments[0];
      string upgradeObject = arguments[1];
      // Starts at 1 and is replaced by the worker's result in each known case.
      var error = 1;

      int podmanChecker = checkPodman();
      if (podmanChecker != 0)
      {
        this.Log.Error(KubeOpsLib.logChannel, "podman is not installed", false);
        return 1;
      }

      if (CheckKosiInstallation() != 0)
      {
        this.Log.Error(KubeOpsLib.logChannel, "KOSI package is not installed. Installation required.", false);
        return 1;
      }

      string[] files = Directory.GetFiles(kubeopsroot, "dralavio_2*.yaml");
      if (files.Length == 0)
      {
        files = Directory.GetFiles(kubeopsroot, "dralavio.yaml");
      }
      if (files.Length == 0)
      {
        Log.Error(logChannel, "there is no old dralavio.yaml file in " + this.kubeopsroot, false);
        return 1;
      }


      string oldYamlfile = files.OrderByDescending(GetFileTimestamp).FirstOrDefault();

      this.Log.Debug1(logChannel, "file " + oldYamlfile + " will be changed ", false);

      DralavioModel olddralavioModel = new DralavioModel();

      var deserializer = new DeserializerBuilder().Build();

      using (var reader = new StreamReader(oldYamlfile))
      {
        olddralavioModel = deserializer.Deserialize<Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5.DralavioModel>(reader);
      }


      var existence = checkExistance(olddralavioModel, resource, upgradeObject);
      if (existence != 0)
      {
        this.Log.Error("console", resource + " '" + upgradeObject + "' does not exist in existing dralavio.yaml file", false);
        return 1;
      }



      Upgrade upgrade = new Upgrade(this.Log, oldYamlfile, this.kubeopsroot, olddralavioModel);

      switch (resource)
      {
        case "cluster":
          error = upgrade.Cluster(upgradeObject, kubernetesVersion);
          break;
        case "zone":
          error = upgrade.Zone(upgradeObject, kubernetesVersion);
          break;
        case "node":
          error = upgrade.Node(upgradeObject, kubernetesVersion);
          break;
        default:
          this.Log.Error(logChannel, "The given resource '" + resource + "' is not defined", false);
          error = 1;
          break;
      }
      return error;
    }

    /// <summary>
    /// Returns the newest dralavio_*.yaml under kubeopsroot, or null when there is none.
    /// </summary>
    public string CheckForDralavioYaml(string kubeopsroot)
    {

      // This pattern is wider than the dralavio_2*.yaml used by the commands. The plain
      // dralavio.yaml does not match it.
      string[] files = Directory.GetFiles(kubeopsroot, "dralavio_*.yaml");

      string inputPath = null;

      if (files.Length != 0)
      {
        inputPath = files.OrderByDescending(GetFileTimestamp).FirstOrDefault();
      }

      return inputPath;
    }

    /// <summary>
    /// Works only against the newest dralavio_*.yaml. If there is none it logs and returns 1. The
    /// argument must be exactly cluster/&lt;ClusterName of that file&gt;.
    /// </summary>
    public int Status(string argument)
    {
      SetLogging();




      // The first pass either breaks with files found or returns 1, so the loop body runs once.
      int loopIndex = 0;

      string[] files = null;

      // CHECK IF AT LEAST ONE DRALAVIO YAML EXIST

      while (loopIndex < 10)
      {
        files = Directory.GetFiles(kubeopsroot, "dralavio_*.yaml");

        if (files.Length != 0)
        {
          // FIND LATEST YAML
          break;
        }
        else
        {
          this.Log.Info(logChannel, "no cluster for status available", false);
          return 1;
        }
      }

      // GET DRALAVIO MODEL FROM LATES YAML (UNDER KUBEOPSROOT)
      if (files.Length != 0)
      {
        string inputPath = files.OrderByDescending(GetFileTimestamp).FirstOrDefault();
        if (inputPath != null)
        {
          var deserializer = new DeserializerBuilder()
                      .Build();

          using (var reader = new StreamReader(inputPath))
          {

            // The newest state file goes into the dralavioModel field and is used below only for
            // its ClusterName. A deserialization error is not caught here.
            dralavioModel = deserializer.Deserialize<Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5.DralavioModel>(reader);

          }
        }
      }

      string[] arguments = argument.Split('/');

      // THROW ERROR IF NO RESSOURCE ARG IS GIVEN
      if (arguments.Length < 2 || string.IsNullOrEmpty(arguments[1]))
      {
        Log.Error("console", "You must specify the resource  and resource name to get the status.\n", false);
        Log.Error("console", "error: Required resource not specified.\r\n" +
          "Use 'dralavio status <>/<cluster name>' for a detailed status of that cluster (e.g., dralavio status cluster/test).\r\n" +
          "See 'dralavio status -h' for help and examples.",
        false);
        return 1;
      }

      // THROW ERROR IF APPLIED RESSOURCE KEY DOES NOT MATCH WITH YAML CLUSTER NAME
      if (arguments[0] != "cluster" || arguments[1] != dralavioModel.ClusterName)
      {
        Log.Error("console", "error: Specified resource key is not matched.\r\n" +
                             "Use 'dralavio status cluster/<cluster name>' for a detailed status of that cluster (e.g., dralavio status cluster/test).\r\n" +
                             "See 'dralavio status -h' for help and examples.",
        false);
        return 1;
      }

      // Status is built from the logger alone; the loaded model is not passed to it.
      var status = new Status(this.Log);
      status.DisplayStatus();

      return 0;
    }


    /// <summary>
    /// Runs podman version in the current directory and treats output containing "not found" as
    /// missing. Any other output, including other errors, counts as installed.
    /// </summary>
    public int checkPodman()
    {
      Helper helper = new Helper(this.Log);

      string commandString = "podman version";
      string output = String.Empty;
      // RunCommand fills output. A shell that cannot find the command usually prints a "command
      // not found" line, which the Contains test catches.
      helper.RunCommand(commandString, Directory.GetCurrentDirectory(), out output, true, true, false);
      if (output.Contains("not found"))
      {
        this.Log.Error(logChannel, "podman not installed.", false);
        return 1;
      }
      return 0;
    }

    /// <summary>
    /// Uses the same test as checkPodman, with kosi version, but logs nothing itself; callers write
    /// their own error.
    /// </summary>
    public int CheckKosiInstallation()
    {
      Helper helper = new Helper(this.Log);

      string commandString = "kosi version";
      string output = String.Empty;
      helper.RunCommand(commandString, Directory.GetCurrentDirectory(), out output, true, true, false);
      if (output.Contains("not found"))
      {
        return 1;
      }
      return 0;


    }
    /// <summary>
    /// Returns 0 when the target exists and 1 otherwise, logging "'target' is not a valid
    /// argument!" to the console on a miss. Names are compared exactly, and any one match counts,
    /// so duplicates are fine. For "zone", a null Zones list returns 1 at once without that log
    /// line. For "node", masters and workers of every zone are searched and null lists skipped, but
    /// each zone's Nodes must be set.
    /// </summary>
    public int checkExistance(DralavioModel dralavioModel, string resource, string upgradeobject)
    {
      int existReturnValue = 1;
      bool objectExists = false;

      switch (resource)
      {
        case "cluster":
          if (dralavioModel.ClusterName == upgradeobject)
          {
            objectExists = true;
          }
          break;
        case "zone":
          if (dralavioModel.Zones == null)
          {
            objectExists = false;
            return 1;
          }
          foreach (var zone in dralavioModel.Zones)
          {
            if (zone.Name == upgradeobject)
            {
              objectExists = true;
            }
          }

          break;
        case "node":
          if (dralavioModel.Zones == null)
          {
            break;
          }
          foreach (var zone in dralavioModel.Zones)
          {
            if (zone.Nodes.Master != null)
            {
              foreach (var master in zone.Nodes.Master)
              {
                if (master.Name == upgradeobject)
                {
                  objectExists = true;
                }
              }
            }
            if (zone.Nodes.Worker != null)
            {
              foreach (var worker in zone.Nodes.Worker)
              {
                if (worker.Name == upgradeobject)
                {
                  objectExists = true;
                }
              }
            }
          }


          break;

        // An unknown resource leaves objectExists false, so it falls through to the error log and
        // 1.
        default:
          existReturnValue = 1;
          break;

      }
      if (objectExists)
      {
        existReturnValue = 0;
      }
      else
      {
        existReturnValue = 1;
        this.Log.Error("console", "'" + upgradeobject + "' is not a valid argument!", false);
      }
      return existReturnValue;
    }

  }
}
