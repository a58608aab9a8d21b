/*
 * Writes a text banner, the version string and a license notice through the injected logger on the
 * "lima" channel, then returns 0 as a success code.
 */
using System;
using KubeOps.Commons.Interface.Logging;

namespace Kubeops.Lima.Lib;

public class Version
{
    private ILogging Log;
    private const string logChannel = "lima";

    /// <summary>
    /// Since this is a const, other assemblies that read it embed the value when they are compiled.
    /// </summary>
    public const string version = "KubeOps LIMA v1.7.6_RC1";

    public Version(ILogging Log)
    {
        this.Log = Log;
    }

    public int VersionRun()
    {
        Log.Info(logChannel,@"
             __    ______  ______ 
            / /   /  _/  |/  /   |
           / /    / // /|_/ / /| |
          / /____/ // /  / / ___ |
         /_____/___/_/  /_/_/  |_| ");

        Log.Info(logChannel, "\n"+version);

        Log.Info(logChannel, "This work is licensed under Creative Commons Attribution - NoDerivatives 4.0 International License (see https://creativecommons.org/licenses/by-nd/4.0/legalcode for more details). ©Example Software GmbH, Sample Street 1, 00000 Sampletown - Germany, 2023.");

        return 0;   
    }
}
