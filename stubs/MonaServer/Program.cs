// Stand-in for MonaServer, the RTMP server: listens on 127.0.0.1:1935 and holds each connection open until the client closes it.
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

var listener = new TcpListener(IPAddress.Loopback, 1935);
listener.Start();
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    _ = Task.Run(() =>
    {
        using (client)
        {
            var buffer = new byte[4096];
            // Bytes are dropped and no RTMP reply is sent, unlike MonaServer.
            while (client.GetStream().Read(buffer) > 0) { }
        }
    });
}
