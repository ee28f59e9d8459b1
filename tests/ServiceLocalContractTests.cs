/*
 * Hosts a recording IServiceLocal over net.tcp on a loopback port and calls its four operations
 * through a duplex channel, checking the values that reach the service. The service counts
 * arrivals with a CountdownEvent, so the test waits until all four calls have run before reading
 * the recorded fields. The callback object implements the empty IReceiveServiceLocal because a
 * duplex channel factory needs an instance context.
 */
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using SeeUpServices;
using Xunit;

namespace SeeUp.Tests
{
    public class ServiceLocalContractTests
    {
        /// <summary>
        /// Single mode lets ServiceHost take this existing object as the service, so the test reads
        /// the very fields the calls wrote; ServiceHost(object) requires this mode.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private class RecordingServiceLocal : IServiceLocal
        {
            /// <summary>
            /// Starts at 4, one per operation; Wait returns true only after every operation has
            /// signalled once.
            /// </summary>
            public readonly CountdownEvent Arrived = new CountdownEvent(4);
            public int StartId, PulsoId, ScreenUserOrigem;
            public string Comando;
            public ClassResolucao Resolucao;

            public void Start(int id) { StartId = id; Arrived.Signal(); }

            public void SendPulsoLocal(int idProcessAtualAtivo) { PulsoId = idProcessAtualAtivo; Arrived.Signal(); }

            public void SendComando(int idUserManager, string nomeUserAdm, int idcadUserDestino, string comando, string valueStr, string valueStrAux, int value2, int value3)
            {
                // Joining all eight parameters with | lets one string comparison check each value
                // and their order.
                Comando = string.Join("|", idUserManager, nomeUserAdm, idcadUserDestino, comando, valueStr, valueStrAux, value2, value3);
                Arrived.Signal();
            }

            public void SendScreenRemotoStreamSync(int idcadUserOrigem, ClassResolucao classResolucao)
            {
                ScreenUserOrigem = idcadUserOrigem;
                Resolucao = classResolucao;
                Arrived.Signal();
            }
        }

        private class Callback : IReceiveServiceLocal
        {
        }

        [Fact]
        public void DuplexCallsArriveAtTheServiceWithTheirValues()
        {
            // Binding port 0 makes the operating system pick a free port, which is read and then
            // released for the service to use.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string address = "net.tcp://127.0.0.1:" + port + "/ServiceLocal";
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);

            RecordingServiceLocal service = new RecordingServiceLocal();
            ServiceHost host = new ServiceHost(service);
            host.AddServiceEndpoint(typeof(IServiceLocal), binding, address);
            host.Open();
            DuplexChannelFactory<IServiceLocal> factory = new DuplexChannelFactory<IServiceLocal>(
                new InstanceContext(new Callback()), binding, new EndpointAddress(address));
            try
            {
                IServiceLocal client = factory.CreateChannel();
                client.Start(7);
                client.SendPulsoLocal(1234);
                client.SendComando(3, "admin", 42, "bloquear", "a", "b", 5, 6);
                client.SendScreenRemotoStreamSync(99, new ClassResolucao());

                Assert.True(service.Arrived.Wait(20000), "not every call reached the service");
                Assert.Equal(7, service.StartId);
                Assert.Equal(1234, service.PulsoId);
                Assert.Equal("3|admin|42|bloquear|a|b|5|6", service.Comando);
                Assert.Equal(99, service.ScreenUserOrigem);
                Assert.NotNull(service.Resolucao);
            }
            finally
            {
                // Abort tears down channel and host at once instead of a graceful close, whether
                // or not an assertion failed.
                factory.Abort();
                host.Abort();
            }
        }
    }
}
