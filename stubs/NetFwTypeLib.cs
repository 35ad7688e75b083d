// Stands in for the Windows firewall COM type library (NetFwTypeLib); only the interface name the code uses. Keeps no data ($STUBS_DATA unused).
namespace NetFwTypeLib
{
    /// <summary>Named only as a cast target; no member is called.</summary>
    public interface INetFwMgr { }
}
