/*
 * Package categories; all, with value 0, is the default argument of ILima.GetPackages.
 */
namespace Kubeops.Lima.Lib
{
    public enum PackageType
    {
        all = 0,
        unknown = 1,
        upgrade = 2,
        update = 3,
        cni = 4,
        onlyLocal = 5
    }
}
