/*
 * Stores npm packages to install, lists them by page, marks an install failed or done by id, and
 * queues installs for package specs.
 */
using Core.DataAccess.Model;
using Core.Framework;
namespace Local.Interface
{
    public interface INodeInstallPackage
    {
        MethodResult<int> Add(NodePackage package);
        MethodResult<Pagination> GetNodePackageList(Pagination pagination);
        void InstallError(int id);
        void InstallSuccess(int id);
        void InstallPackages(params string[] packages);
    }
}
