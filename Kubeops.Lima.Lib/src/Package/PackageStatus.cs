/*
 * Package states with fixed numeric values, so casts and stored numbers stay stable.
 */
namespace Kubeops.Lima.Lib.Package
{
    public enum PackageStatus
    {
        local = 0,
        onlylocal = 1,
        remote = 2
    }
}
