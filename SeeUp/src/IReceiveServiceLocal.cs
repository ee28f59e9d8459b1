using System.ServiceModel;

namespace SeeUp
{
    /// <summary>
    /// The callback contract of IServiceLocal: what the local service sends back to the agent.
    /// </summary>
    [ServiceContract]
    public interface IReceiveServiceLocal
    {
    }
}
