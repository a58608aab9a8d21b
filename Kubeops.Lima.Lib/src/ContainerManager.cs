/*
 * Runs an Ansible job inside a Podman container and follows its progress through a named pipe.
 * RunAnsible clears old exit-code files under limaroot/dockerLogs and creates the FIFO at
 * limaroot/ansibleRun/goPipe. It then starts ReadPipe on a background task, creates the container,
 * and polls the container's status once per second until it leaves the running state. ReadPipe
 * turns each JSON line from the pipe into an AnsibleLogsModel, logs a state per host and records
 * hosts in successfulNodes; on a nonzero exit code or a closing keyword it stops the container by
 * name. RunAnsible then stops and deletes the container, and counts the run a success only if
 * ssh.txt and error.txt are absent or begin with 0.
 */
using Kubeops.Lima.Lib.Models.Lima.Ansible;
using KubeOps.Commons.Interface.Logging;
using Newtonsoft.Json;
using System.IO;

namespace Kubeops.Lima.Lib
{
    /// <summary>
    /// Manager to operate the Docker container.
    /// </summary>
    public class ContainerManager
    {
        /// <summary>
        /// Logging sink from the constructor, handed on to the StorageManager and to every Helper
        /// this class creates.
        /// </summary>
        private ILogging Log;
        /// <summary>
        /// Channel name passed with every log call in this class.
        /// </summary>
        private const string logChannel = "lima";


        /// <summary>
        /// Image reference used both to pull the image and to name the container. The container
        /// name replaces the colon with a hyphen, so "lima:v1.7.6_RC1" gives "lima-v1.7.6_RC1".
        /// ReadPipe repeats this derivation to stop the container by name.
        /// </summary>
        private protected string limaContainerImage = "lima:v1.7.6_RC1";
        /// <summary>
        /// Hosts that reported errorCode SUCCESS. ReadPipe adds to it from the background reader
        /// task. Nothing in this class clears it, so repeated runs on one instance add to the same
        /// list, duplicates included.
        /// </summary>
        public List<string> successfulNodes;
        /// <summary>
        /// Captured once at construction and used as the working directory for the podman and
        /// mkfifo commands. The whoami, echo and id calls instead read the current directory at
        /// call time.
        /// </summary>
        private string currentDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// Root directory for every path this class builds: ansible, ansibleRun, dockerLogs and the
        /// /limaRoot mount.
        /// </summary>
        public string limaroot;

        /// <summary>
        /// A StorageManager is built here only to read its limaroot.
        /// </summary>
        public ContainerManager(ILogging loggingmanager)
        {
            Log = loggingmanager;
            StorageManager storageManager = new(Log);
            limaroot = storageManager.limaroot;
            successfulNodes = new List<string>();
        }

        /// <summary>
        /// Main method which controles the reading pipe, the ansible process and saves the log report.
        /// </summary>
        /// <returns>True if ansible run is succesful,false if not.</returns>
        public bool RunAnsible(string loglevel, string user, string registry)
        {
            // dockerLogs holds ssh.txt and error.txt, which ReadPipe and the end of this method
            // read. limaroot is mounted into the container at /limaRoot.
            if (!Directory.Exists(Path.Combine(limaroot, "dockerLogs")))
            {
                Directory.CreateDirectory(Path.Combine(limaroot, "dockerLogs"));
            }
            string ansiblePipePath = Path.Combine(limaroot, "ansibleRun", "goPipe");
            string sshLog = Path.Combine(limaroot, "dockerLogs", "ssh.txt");
            string errorLog = Path.Combine(limaroot, "dockerLogs", "error.txt");
            // Stale result files are removed first, so an exit code left by an earlier run cannot
            // fail or stop this one.
            if (File.Exists(sshLog))
            {
                File.Delete(sshLog);
            }
            if (File.Exists(errorLog))
            {
                File.Delete(errorLog);
            }

            // The FIFO must exist before the reader opens it with FileMode.Open. Otherwise that
            // open throws inside the background task and no progress is logged.
            if (!CreatePipe(ansiblePipePath))
            {
                return false;
            }
            Log.Info(logChannel, "Read GoPipe");
            //Create cancellation token for pipe thread
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            // The task is neither stored nor awaited, so RunAnsible never waits for the reader and
            // never sees its exceptions. On a FIFO the reader's open blocks until some process
            // opens the pipe for writing.
            Task.Run(() => { return ReadPipe(ansiblePipePath, cancellationTokenSource.Token); });

            // If creation fails, the reader is cancelled and the pipe is opened once, so that the
            // reader's open returns and it sees the cancellation.
            if (!CreateContainer(loglevel, user, registry, out string? containerID))
            {
                cancellationTokenSource.Cancel();
                // On Linux, opening a FIFO for read/write does not block. This open therefore
                // returns at once and releases the reader blocked in its own open.
                new FileStream(ansiblePipePath, FileMode.Open, FileAccess.ReadWrite).Dispose();
                return false;
            }

            //Loop-Endless until container stopps running
            bool endlessLoop = true;
            // Holds the last inspected status. It is only read when StatusContainer returns true,
            // the only case in which it is set to a non-null value.
            string status;

            while (endlessLoop)
            {
                if (StatusContainer(containerID, out status))
                {
                    // The comparison includes the single quotes, as in the --format template of
                    // StatusContainer. Any other text, including running without quotes, ends the
                    // loop as if the container had exited.
                    if (status == "'running'")
                    {
                        Log.Debug3(logChannel, "Container status " + status + ".");
                        // One-second poll interval, so exit is noticed up to about a second late.
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        Log.Debug3(logChannel, "Container Status " + status + ".");
                        endlessLoop = false;
                        // The reader checks the token only once per pass, before its 100 ms delay.
                        // If it is waiting inside ReadLine, it stays there until a line or end of
                        // stream arrives.
                        cancellationTokenSource.Cancel();
                    }
                }
                else
                {
                    // If inspect fails, the loop ends and cancels the reader task. The code still goes
                    // on to stop and delete the container.
                    cancellationTokenSource.Cancel();
                    break;
                }
            }
            //After loop with error detection
            if (!StopContainer(containerID))
            {
                Log.Info(logChannel, "StopContainer Status: false");
                return false;
            }
            if (!DeleteContainer(containerID))
            {
                Log.Info(logChannel, "DeleteContainer Status: false");
                return false;
            }

            // Only the first line counts. "0" passes and the file is deleted, while "2" returns
            // false and leaves the file in place. An empty file makes First throw and non-numeric
            // text makes int.Parse throw, and neither exception is caught here.
            if (File.Exists(sshLog))
            {
                if (int.Parse(File.ReadLines(sshLog).First()) != 0)
                {
                    return false;
                }
                File.Delete(sshLog);
            }
            // error.txt is read only after ssh.txt has passed or was absent, and uses the same
            // first-line rule.
            if (File.Exists(errorLog))
            {
                if (int.Parse(File.ReadLines(errorLog).First()) != 0)
                {
                    return false;
                }
                File.Delete(errorLog);
            }
            // True also when neither file exists, so a run that wrote no exit codes counts as a
            // success.
            return true;
        }

        /// <summary>
        /// Creates the Docker container and executes the script inside.
        /// </summary>
        public bool CreateContainer(string loglevel, string user, string registry, out string containerID)
        {
            // Starts false, so every early return and the user-mismatch path report failure and
            // leave containerID empty.
            bool success = false;
            containerID = string.Empty;
            string ansibleTarget = Path.Combine(limaroot, "ansible");
            string ansibleRun = Path.Combine(limaroot, "ansibleRun");
            string containerName = limaContainerImage.Replace(":", "-");
            // Path.Combine joins registry and image with the platform separator, which is "/" on
            // Linux, so "myregistry:5000" gives "myregistry:5000/lima:v1.7.6_RC1". An empty
            // registry leaves the bare image.
            string image = Path.Combine(registry, limaContainerImage);
            // The -i flag ignores a missing container and -f forces removal, clearing any leftover
            // container of the same name so that --name in podman run does not conflict.
            string removeCommand = "podman rm -if " + containerName;
            string commandcontainerid;

            Helper helper = new Helper(Log);
            string whoamiCommand = "whoami";


            // The process must be running as the configured cluster user. whoami output is trimmed
            // and compared exactly, case included.
            helper.RunCommand(whoamiCommand, Directory.GetCurrentDirectory(), out string output, true, true);
            if (output != null)
            {
                string containerUserName = output.Trim();
                Log.Info(logChannel, $"Checking User --> Command: '{whoamiCommand}', output: '{output.Trim()}'");
                if (containerUserName == user)
                {

                    string containerUser;
                    string runCommand = string.Empty;
                    // Both branches mount the host's Podman runtime directory at this fixed path
                    // inside the container.
                    string containerPodmanPath = "/run/user/0/containers";

                    // The root and non-root branches differ in how they find the runtime directory
                    // and the home directory to mount.
                    if (user == "root")
                    {
                        // An empty XDG_RUNTIME_DIR counts as not found.
                        string echoCommand = "echo $XDG_RUNTIME_DIR";
                        helper.RunCommand(echoCommand, Directory.GetCurrentDirectory(), out string xdgRuntimeDirOutput, true, true);
                        // A missing or whitespace-only XDG_RUNTIME_DIR aborts before any podman
                        // command runs.
                        if (!string.IsNullOrWhiteSpace(xdgRuntimeDirOutput))
                        {
                            string xdgRuntimeDir = xdgRuntimeDirOutput.Trim();
                            Log.Debug3(logChannel, "Podman Auth.json located at " + xdgRuntimeDir + ".");
                            // For root the mounted home is "/" + user, that is /root, bound at the
                            // same path inside the container.
                            containerUser = "/" + user;
                            // In this branch the runtime path gets a "/containers" suffix
                            // appended. It also adds --security-opt label=disable, which the
                            // non-root command does not.
                            runCommand = $"podman run -d --privileged " +
                                        $"--attach STDIN " +
                                        $"--attach STDOUT " +
                                        $"--attach STDERR " +
                                        $"-e LOGLEVEL={loglevel} " +
                                        $"--mount type=bind,source={ansibleTarget},target=/ansible/group_vars/all " +
                                        $"--mount type=bind,source={ansibleRun},target=/ansibleRun " +
                                        $"--mount type=bind,source={containerUser},target={containerUser} " +
                                        $"--mount type=bind,source={limaroot},target=/limaRoot " +
                                        $"--mount type=bind,source=/etc/localtime,target=/etc/localtime " +
                                        $"--mount type=bind,source={xdgRuntimeDir}/containers,target={containerPodmanPath} " +
                                        $" --security-opt label=disable" +
                                        $" --name {containerName} {image}";

                        }
                        else
                        {
                            Log.Error(logChannel, "The Podman auth.json file location could not be found...");
                            Log.Error(logChannel, "Please log in again to generate the authentication file.");
                            return success;
                        }
                    }

                    else
                    {
                        // For a non-root user, the uid picks two candidate directories. With uid
                        // 1000 they are /run/user/1000/containers and
                        // /tmp/podman-run-1000/containers. The first is preferred when both exist.
                        string idCommand = "id -u";
                        helper.RunCommand(idCommand, Directory.GetCurrentDirectory(), out string containeruseruid, true, true);
                        string runContainerUser = "/run/user/" + containeruseruid.Trim() + "/containers";
                        string tmpContainerUser = "/tmp/podman-run-" + containeruseruid.Trim() + "/containers";
                        Log.Debug3(logChannel, $"{runContainerUser} exists: {Directory.Exists(runContainerUser)}");
                        Log.Debug3(logChannel, $"{tmpContainerUser} exists: {Directory.Exists(tmpContainerUser)}");
                        if (Directory.Exists(runContainerUser) || Directory.Exists(tmpContainerUser))
                        {
                            string xdgRuntimeDir = Directory.Exists(runContainerUser) ? runContainerUser : tmpContainerUser;
                            Log.Debug3(logChannel, "Podman Auth.json located at " + xdgRuntimeDir + ".");
                            // The home directory is taken to be /home/<user> and is mounted at the
                            // same path inside the container.
                            containerUser = Path.Combine("/home", user);
                            // Here xdgRuntimeDir already ends in /containers, so it is mounted as
                            // is, without the suffix the root branch adds.
                            runCommand = $"podman run -d --privileged " +
                                        $"--attach STDIN " +
                                        $"--attach STDOUT " +
                                        $"--attach STDERR " +
                                        $"-e LOGLEVEL={loglevel} " +
                                        $"--mount type=bind,source={ansibleTarget},target=/ansible/group_vars/all " +
                                        $"--mount type=bind,source={ansibleRun},target=/ansibleRun " +
                                        $"--mount type=bind,source={containerUser},target={containerUser} " +
                                        $"--mount type=bind,source={limaroot},target=/limaRoot " +
                                        $"--mount type=bind,source=/etc/localtime,target=/etc/localtime " +
                                        $"--mount type=bind,source={xdgRuntimeDir},target={containerPodmanPath}" +
                                        $" --name {containerName} {image}";
                        }
                        else
                        {
                            Log.Error(logChannel, "The Podman auth.json file location could not be found...");
                            Log.Error(logChannel, "Please log in again to generate the authentication file.");
                            return success;
                        }
                    }
                    Log.Debug3(logChannel, "loglevel: " + loglevel);
                    Log.Debug3(logChannel, "ansible: " + ansibleTarget);
                    Log.Debug3(logChannel, "ansibleRun: " + ansibleRun);
                    Log.Debug3(logChannel, "containerUser: " + containerUser);
                    Log.Debug3(logChannel, "limaroot: " + limaroot);
                    Log.Debug3(logChannel, "containerName: " + containerName);
                    Log.Debug3(logChannel, "Lima container: " + image);
                    Log.Info(logChannel, "command: " + runCommand);
                    // The removal result is only logged. success is overwritten on the next call,
                    // so a failed removal does not stop creation.
                    success = helper.RunCommand(removeCommand, currentDirectory, out commandcontainerid, false, true);
                    Log.Info(logChannel, "deleteContainerConCommand: " + removeCommand);
                    Log.Info(logChannel, $"deleteContainerConCommand success check and output: {success}");

                    // podman run -d prints the new container's ID, which is captured into
                    // commandcontainerid. On failure the same output carries the error text that
                    // is logged.
                    success = helper.RunCommand(runCommand, currentDirectory, out commandcontainerid, false, true);
                    if (!success)
                    {
                        Log.Error(logChannel, "CreateContainer, Program terminated with Error: " + commandcontainerid);
                        return success;
                    }


                    // Line breaks are stripped so the ID can be appended directly to the inspect,
                    // stop and rm commands.
                    containerID = commandcontainerid.Replace("\r", "").Replace("\n", "");
                    Log.Info(logChannel, "Successfully created container: " + containerName + " with id " + containerID);

                }
                else
                {
                    // On a user mismatch no container is created and the method returns false.
                    Log.Error(logChannel, $"The user '{containerUserName}' is not the clusterUser '{user}' that mentioned in the dralavio.yaml.");
                }
            }
            else
            {
                Log.Info(logChannel, "CreateContainer, Error in running the command '" + whoamiCommand + "'");
            }
            return success;
        }
        /// <summary>
        /// Method to start the Docker container.
        /// </summary>
        public bool StartContainer(string containerID)
        {
            // Starts an existing container by ID or name and returns the Helper's success flag.
            // The command output is logged on failure.
            Helper helper = new Helper(Log);
            string startCommand = "podman start " + containerID;
            Log.Debug3(logChannel, "command: " + startCommand);

            bool success = helper.RunCommand(startCommand, currentDirectory, out string commandOut, false, true);

            if (!success)
            {
                Log.Error(logChannel, "Program terminated with Error: " + commandOut);
                return success;
            }

            Log.Info(logChannel, "Successfully started container: " + startCommand);

            return success;
        }
        /// <summary>
        /// Method to execute the Docker container with the given entrypoint.
        /// </summary>
        public bool ExecContainer(string containerID)
        {
            Helper helper = new Helper(Log);
            // Runs the image's entrypoint script inside the container. Unlike the other podman
            // calls here, it passes false as the last Helper argument.
            string execCommand = "podman exec --privileged " + containerID + " sh -c /srv/docker-entrypoint.sh";
            Log.Debug3(logChannel, "command: " + execCommand);
            bool success = helper.RunCommand(execCommand, currentDirectory, out string commandOut, false, false);


            if (!success)
            {
                Log.Error(logChannel, "Program terminated with Error: " + commandOut);
                return success;
            }

            Log.Info(logChannel, "Successfully executed container: " + containerID);

            return success;
        }
        /// <summary>
        /// Method to read out the status of the Docker container.
        /// </summary>
        public bool StatusContainer(string containerID, out string status)
        {
            Helper helper = new Helper(Log);
            // The Go template makes podman print only the container's state string. The template
            // sits inside single quotes.
            string statusCommand = "podman inspect --format '{{.State.Status}}' " + containerID;
            Log.Info(logChannel, "command: " + statusCommand);

            bool success = helper.RunCommand(statusCommand, currentDirectory, out string commandOut, false, true);
            Log.Info(logChannel, $"StatusContainer for container success: {success}");

            if (!success)
            {
                Log.Error(logChannel, "StatusContainer Program terminated with Error: " + commandOut);
                // status is null only when the method returns false, so callers must check the
                // return value before using status.
                status = null;
                return success;
            }

            // Line breaks are removed so the value can be compared directly, as RunAnsible does.
            status = commandOut.Replace("\r", "").Replace("\n", "");

            Log.Info(logChannel, "StatusContainer Status for container " + containerID + " is " + status);

            return success;
        }
        /// <summary>
        /// Method to stop the Docker container.
        /// </summary>
        public bool StopContainer(string containerID)
        {
            Helper helper = new Helper(Log);
            // Accepts an ID or a name. RunAnsible passes the ID, while ReadPipe passes the derived
            // container name.
            string stopCommand = "podman stop " + containerID;
            Log.Info(logChannel, "command: " + stopCommand);

            bool success = helper.RunCommand(stopCommand, currentDirectory, out string commandOut, false, true);

            if (!success)
            {
                Log.Error(logChannel, "Program terminated with Error: " + commandOut);
                return success;
            }
            Log.Info(logChannel, "Container " + containerID + " stopped.");

            return success;
        }
        /// <summary>
        /// Method to delete the Docker container.
        /// </summary>
        public bool DeleteContainer(string containerID)
        {
            Helper helper = new Helper(Log);
            // The -f flag forces removal even if the container is still running.
            string deleteCommand = "podman rm -f " + containerID;
            Log.Info(logChannel, "command: " + deleteCommand);

            bool success = helper.RunCommand(deleteCommand, currentDirectory, out string commandOut, false, true);

            if (!success)
            {
                Log.Error(logChannel, "Program terminated with Error: " + commandOut);
                return success;
            }
            Log.Info(logChannel, "Container " + containerID + " stopped.");

            return success;
        }
        /// <summary>
        /// Creates the named pipe file for the communication between the core container and go process.
        /// </summary>

        public bool CreatePipe(string pipePath)
        {

            Helper helper = new Helper(Log);

            //Creates ansible named pipe file
            if (!File.Exists(pipePath))
            {

                // Mode 666 lets any user open the FIFO for reading and writing, so the process
                // inside the container can write to it whatever its uid.
                string mkfifoCommand = "mkfifo -m 666 " + pipePath;
                Log.Info(logChannel, "Creating named pipe " + pipePath + " with command: " + mkfifoCommand);
                if (!helper.RunCommand(mkfifoCommand, currentDirectory, out string error, false, true))
                {
                    Log.Error(logChannel, "Can't create named pipe " + pipePath + ": " + error);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Reads the named pipe file for the communication between the core container and go process.
        /// </summary>
        public async Task ReadPipe(string pipeLocation, CancellationToken token)
        {
            //Reads go named pipe file from container
            using FileStream stream = new(pipeLocation, FileMode.Open, FileAccess.Read);
            using StreamReader reader = new(stream);
            // Reaching this line means the open above has returned, which for a FIFO happens once
            // a writer has opened it.
            Log.Info(logChannel, "Starting read pipe loop");
            while (true)
            {
                // Cancellation is seen only here. After the container stops, this is the normal
                // way the loop ends unless a break below fires first.
                if (token.IsCancellationRequested)
                {
                    Log.Debug3(logChannel, "Received cancellation token.");
                    break;
                }

                //Delay needed for byte readout.
                await Task.Delay(100);
                // ReadLine returns null at end of stream, once every writer has closed. Null and
                // empty lines are skipped, and the loop keeps polling every 100 ms until it is
                // cancelled.
                string? outputLine = reader.ReadLine();
                if (!string.IsNullOrEmpty(outputLine))
                {
                    Log.Debug1(logChannel, outputLine);

                    try
                    {
                        // Each line must be one JSON object. Any exception from here to the end of
                        // the try, including a null model, a bad exit-code file or int.Parse
                        // failing, is caught below, and that line is dropped.
                        AnsibleLogsModel logModel = JsonConvert.DeserializeObject<AnsibleLogsModel>(outputLine);
                        string stdout = string.Empty;
                        // Precedence is failed, then skipped, then changed, then OK. The state
                        // strings set here only feed the log line below.
                        if (logModel.failed)
                        {
                            logModel.state = "FAILED";
                            // A failed IGNOREFIREWALL entry logs guidance and leaves stdout empty.
                            // Every other failure shows stderr.
                            if (logModel.errorCode == "IGNOREFIREWALL")
                            {
                                Log.Error(logChannel, "Could not detect supported firewall. Set 'ignoreFirewallError: true' in clusterConfig.yaml to skip firewall installation.");
                                Log.Error(logChannel, "If you want to use your own firewall please open the following ports:" +
                                "\n- for masters: 6443/tcp, 2379-2380/tcp, 10250/tcp, 10251/tcp, 10252/tcp, 10255/tcp" +
                                "\n- for workers: 10250/tcp, 30000-32767/tcp\n");
                            }
                            else
                                stdout = logModel.stderr;
                        }
                        else if (logModel.skipped)
                        {
                            stdout = logModel.skipReason;
                            logModel.state = "SKIPPED";
                        }
                        else
                        {
                            if (logModel.changed)
                            {
                                // CHANGED is the default state, and it is overwritten only for
                                // SUCCESS and COMPLETE.
                                logModel.state = "CHANGED";
                                switch (logModel.errorCode)
                                {
                                    case "IGNOREFIREWALL":
                                        Log.Warning(logChannel, "Firewall error has been skipped.");
                                        Log.Warning(logChannel, "If you want to use your own firewall please open the following ports:" +
                                                "\n- for masters: 6443/tcp, 2379-2380/tcp, 10250/tcp, 10251/tcp, 10252/tcp, 10255/tcp" +
                                                "\n- for workers: 10250/tcp, 30000-32767/tcp\n");
                                        break;
                                    case "NATIVEFIREWALL":

                                        Log.Warning(logChannel, "Natively installed firewall will be used instead of the mentioned firewall in clusterConfig.yaml.");
                                        break;
                                    case "SUCCESS":
                                        logModel.state = "SUCCESS";
                                        stdout = logModel.stdout;
                                        // Hosts are added each time they report SUCCESS, so a host
                                        // can appear more than once.
                                        successfulNodes.Add(logModel.host);
                                        break;
                                    case "COMPLETE":
                                        logModel.state = "COMPLETE";
                                        stdout = logModel.stdout;
                                        break;
                                    default:
                                        stdout = logModel.stdout;
                                        break;
                                }
                            }
                            else
                            {
                                // The unchanged branch also handles INSTALLCALICO and
                                // INSTALLWEAVE. In the changed branch those codes fall to default
                                // and keep CHANGED.
                                logModel.state = "OK";
                                switch (logModel.errorCode)
                                {
                                    case "IGNOREFIREWALL":

                                        Log.Warning(logChannel, "Firewall error has been skipped.");
                                        Log.Warning(logChannel, "If you want to use your own firewall please open the following ports:" +
                                                "\n- for masters: 6443/tcp, 2379-2380/tcp, 10250/tcp, 10251/tcp, 10252/tcp, 10255/tcp" +
                                                "\n- for workers: 10250/tcp, 30000-32767/tcp\n");
                                        break;
                                    case "NATIVEFIREWALL":

                                        Log.Warning(logChannel, "Natively installed firewall will be used instead of the mentioned firewall in clusterConfig.yaml.");
                                        break;
                                    case "SUCCESS":
                                        logModel.state = "SUCCESS";
                                        stdout = logModel.stdout;
                                        successfulNodes.Add(logModel.host);
                                        break;
                                    case "COMPLETE":
                                        logModel.state = "COMPLETE";
                                        stdout = logModel.stdout;
                                        break;
                                    case "INSTALLCALICO":
                                        logModel.state = "INSTALLCALICO";
                                        stdout = logModel.stdout;
                                        break;
                                    case "INSTALLWEAVE":
                                        logModel.state = "INSTALLWEAVE";
                                        stdout = logModel.stdout;
                                        break;
                                    default:
                                        stdout = logModel.stdout;
                                        break;
                                }
                            }
                        }
                        // Logs one line per task result, for example "node1: Install packages
                        // CHANGED <stdout>".
                        Log.Info(logChannel, $"{logModel.host}: {logModel.name} {logModel.state} {stdout}");

                        // read return code of ssh
                        string sshFile = Path.Combine(limaroot, "dockerLogs", "ssh.txt");
                        // ssh.txt is checked after every parsed line. A nonzero first line stops
                        // the container by name and ends reading before RunAnsible's poll notices
                        // the exit.
                        if (File.Exists(sshFile))
                        {
                            string sshExitCode = File.ReadLines(sshFile).First();
                            Log.Info(logChannel, "ansible ssh return code: " + sshExitCode);
                            if (int.Parse(sshExitCode) != 0)
                            {
                                // The same name derivation as in CreateContainer, so the stop
                                // targets the container created for this run.
                                string name = limaContainerImage.Replace(":", "-");

                                Log.Error(logChannel, "ansible ssh was not successful");
                                StopContainer(name);
                                break;
                            }
                        }
                        // read return code of lima
                        string errorFile = Path.Combine(limaroot, "dockerLogs", "error.txt");
                        // error.txt follows the same rule as ssh.txt, but without the extra error
                        // log.
                        if (File.Exists(errorFile))
                        {
                            string error = File.ReadLines(errorFile).First();
                            Log.Info(logChannel, "lima return code: " + error);
                            if (int.Parse(error) != 0)
                            {
                                string name = limaContainerImage.Replace(":", "-");
                                StopContainer(name);
                                break;
                            }
                        }
                        // closes read from pipe, if last forward was sent
                        if (outputLine.Contains("FATAL") || (outputLine.Contains("FAILED")) || outputLine.Contains("COMPLETE"))
                        {
                            // The match is on the raw JSON text, so these words in any field end
                            // reading. A stdout containing COMPLETE stops the container just as a
                            // final COMPLETE record does.
                            string name = limaContainerImage.Replace(":", "-");
                            StopContainer(name);
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // The exception is swallowed and the loop goes on to the next line. A
                        // broken exit-code file therefore logs this message after every line and
                        // never stops the container.
                        Log.Error(logChannel, "Broken JSON.");
                    }
                }
            }
            // Reached only through a break, whether from cancellation, a nonzero exit code or a
            // closing keyword. The using declarations then close the reader and the stream.
            Log.Info(logChannel, "Ending read pipe loop.");

            Log.Info(logChannel, "Ending read pipe.");
        }
    }
}
