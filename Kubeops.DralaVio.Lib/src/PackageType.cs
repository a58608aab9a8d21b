namespace Kubeops.DralaVio.Lib;

/// <summary>
/// Types of packages to fetch. Different types download different subsets of requirements.
/// </summary>
public enum PackageType
{
    /// <summary>
    /// All packages get downloaded, including binaries, components and chart images. Complete installation. 
    /// </summary>
    all,

    /// <summary>
    /// No packages get downloaded. This is an invalid state.  Placeholder. 
    /// </summary>
    unknown,

    /// <summary>
    /// Packages get downloaded for upgrade. Tools like Kubeadm are downloaded and charts get found and downloaded.  
    /// </summary>
    upgrade,

    /// <summary>
    /// Packages get downloaded for updates. Most Tools (Kubeadm) and installation packages do not get downloaded.
    /// </summary>
    update,

    /// <summary>
    /// Packages get downloaded for CNIs. The corresponding installations are fetched.
    /// </summary>
    cni,

    /// <summary>
    /// Packages get checked. The calculation of which packages are present on the system is performed instead of downloading. 
    /// </summary>
    onlyLocal
}
