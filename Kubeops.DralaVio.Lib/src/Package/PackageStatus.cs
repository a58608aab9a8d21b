namespace Kubeops.DralaVio.Lib.Package;

/// <summary>
/// Describes the locality of a package system. 
/// </summary>
public enum PackageStatus
{
    /// <summary>
    /// Remote package which may be locally fetched for transfer. 
    /// </summary>
    local,

    /// <summary>
    /// Package must be used in place and can not leave the system. 
    /// </summary>
    onlylocal,

    /// <summary>
    /// Explicitly remote, not intended for local transfer. 
    /// </summary>
    remote
}
