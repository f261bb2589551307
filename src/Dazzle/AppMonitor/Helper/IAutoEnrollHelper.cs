/*
 * Contracts for the enrollment helper and its entitlement lookup. In CemAutoEnrollHelper, the
 * other members rely on state that Initialize sets.
 */
namespace Dazzle.AppMonitor.Helper
{
    public interface IAutoEnrollHelper
    {
        bool Initialize();
        void EnrollWithMdmManagement();
        bool GetEnrollmentProfile();
        bool GetMdmEnrollState();
        bool IsDeviceManagement { get; }
        string TermsOfUseUri { get; }
    }

    public interface ICemEntitlementHelper
    {
        bool IsCemEntitled(out string primaryStoreId);
        string GetCemSrvFqdn(string primaryStoreId);
    }
}
