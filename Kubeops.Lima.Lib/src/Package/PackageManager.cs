/*
 * Builds a package list by merging a remote index file with the subdirectories of a packages
 * folder under the lima root. On Linux, List first calls Refresh, which runs a KosiManager install
 * driven by remoteList, and then reads packages/remote.yaml. Index entries start as remote and
 * turn local when a folder named name-version exists. Folders with no match are appended as
 * onlylocal. Failures are logged and return null, and GetPackage passes that null on.
 */
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Logging;
using System.Runtime.InteropServices;

namespace Kubeops.Lima.Lib.Package;

public class PackageManager
{
	ILogging logManager;

	private const string logChannel = "lima";

	private string limaRoot;

	public string packageDirectory {get;private set;}

	public string remoteList;

	public PackageManager(ILogging logManager,string remoteList)
	{
		this.logManager = logManager;
		// Every path this class uses is built from the root that StorageManager reports.
		this.limaRoot = new StorageManager(this.logManager).limaroot;
		this.packageDirectory = Path.Combine(limaRoot,"packages");
		this.remoteList = remoteList;
	}

	public List<Package> List(string filter)
	{
		List<Package> packages = new List<Package>();
		KubeOps.Commons.Fio.File file = new KubeOps.Commons.Fio.File();

		if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
		{
			Refresh();
		}

		string indexFile = Path.Combine(limaRoot,"packages","remote.yaml");

		try{
			if(!System.IO.File.Exists(indexFile))
			{
				string message = $"File not found '{indexFile}'.";
				logManager.Error (logChannel, $"Program terminated with Error: {message}");
				return null;
			}

			file.Reader.Read(indexFile);
			IList<object> packageList = file.Tree.GetList("packages");
			for(int i=0; i<packageList.Count;i++)
			{
				string name = file.Tree.GetElement($"packages.[{i}].name");
				string version = file.Tree.GetElement($"packages.[{i}].version");
				string packageName = file.Tree.GetElement($"packages.[{i}].packageName");
				string type = file.Tree.GetElement($"packages.[{i}].type");

				// Missing or unrecognized type text falls back to unknown, so the Package
				// constructor's Enum.Parse always gets a valid name.
				if(!Enum.TryParse(type,out PackageType packageType))
				{
					packageType = PackageType.unknown;
				}

				Package p = new Package(name,version,packageType.ToString(),packageName);
				p.status = PackageStatus.remote;
				packages.Add(p);
			}

			string[] directories = System.IO.Directory.GetDirectories(Path.Combine(limaRoot,"packages"),"*", SearchOption.TopDirectoryOnly);
			string[] directoryNames = new string[directories.Length];

			for(int i=0; i<directories.Length;i++)
			{	
				DirectoryInfo info = new DirectoryInfo(directories[i]);
        		string name = info.Name;
        		directoryNames[i] = name;
			}

            for (int i = 0; i<directoryNames.Length; i++)
            {
                string directoryName = directoryNames[i];

                // The last hyphen splits version from name: "my-tool-1.2.0" gives name "my-tool"
                // and version "1.2.0". A folder with no hyphen gives an empty name, and its whole
                // name becomes the version.
                string[] splittedDirectoryName = directoryName.Split("-");
                string version = splittedDirectoryName.Last();
                string[] parts = new string[splittedDirectoryName.Length - 1];
                Array.Copy(splittedDirectoryName, 0, parts, 0, splittedDirectoryName.Length - 1);
                string name = string.Join("-", parts);

                bool isAlreadyAdded = false;
				// Only the first matching entry is marked, so later duplicates in the index stay
				// remote.
				for(int j=0; j<packages.Count;j++)
				{
					Package p = packages[j];
					// A folder marks only the remote package of its own name and version.
					if(p.name == name && p.version == version)
					{
						p.status = PackageStatus.local;
						isAlreadyAdded = true;
						break;
					}
				}
				
                if (!isAlreadyAdded)
                {
                    // Such entries carry an empty version and type unknown, and their packageName
                    // is the folder name.
                    Package p = new Package(name, "", "unknown", directoryName);
                    p.status = PackageStatus.onlylocal;
                    packages.Add(p);
                }

            }	
		}
		catch(Exception ex)
		{
			// Refresh runs before this try block, so an exception it throws is not caught here.
			logManager.Error(logChannel,$"Program terminated with Error: {ex.Message}");
			return null; 
		}

		return packages;
	}

    public void Refresh()
    {
        KosiManager km = new KosiManager(logManager);
        string[] valuesFiles = new string[0];

        bool isLocal = false;
		
        // remoteList is the only value this object passes; the call uses no values files and sets
        // isLocal to false.
        km.Install(
            remoteList,
            valuesFiles,
            isLocal,
            "kubeops",
            null,
            null,
            null,
            null,
            ""
        );
    }

	public Package GetPackage(string packageName)
	{
		// Each lookup rebuilds the whole list, which includes a Refresh on Linux and a rescan of
		// the packages folder.
		List<Package> packages = List("");
		if(packages == null)
		{
			return null;
		}

		foreach(Package package in packages)
		{
			if(package.packageName == packageName)
			{
				return package;
			}
		}

		return null;
	}

}
