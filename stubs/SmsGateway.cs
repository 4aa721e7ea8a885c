// Stand-in for the SMS gateway (http://smsgateway.example/enrolluser/SendSMSAtMcs) that sms.send calls,
// which can't be had here. A small HTTP server on 127.0.0.1 that the program reaches as its HTTP proxy
// (http_proxy, or app.config's defaultProxy); the URL in sms.cs stays as it is.
// It takes the gateway's query (user, pwd, phone, msg), appends each message to a file, one line of
// tab-separated fields each, and answers with the number of messages it has kept and the phone.
// Start: mcs -r:System.Web.dll stubs/SmsGateway.cs -out:smsgateway.exe && mono smsgateway.exe PORT FILE
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

public class SmsGateway
{
    private readonly TcpListener listener;
    private readonly string file;
    private int count = 0;

    public SmsGateway(int port, string file)
    {
        this.file = file;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Thread thread = new Thread(Serve);
        thread.IsBackground = true;
        thread.Start();
    }

    private void Serve()
    {
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream);
                string requestLine = reader.ReadLine() ?? "";
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                string[] parts = requestLine.Split(' ');
                string answer = parts.Length > 1 ? Answer(parts[1]) : "error: bad request";
                byte[] body = Encoding.UTF8.GetBytes(answer);
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
                    + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
        }
    }

    private string Answer(string target)
    {
        Uri uri = new Uri(new Uri("http://smsgateway.example"), target);
        var query = HttpUtility.ParseQueryString(uri.Query);
        string[] fields = { query["user"], query["pwd"], query["phone"], query["msg"] };
        if (Array.Exists(fields, string.IsNullOrEmpty))
            return "error: user, pwd, phone and msg are all needed";
        lock (this)
        {
            File.AppendAllText(file, string.Join("\t", fields) + "\n", new UTF8Encoding(false));
            count++;
            return "ok " + count + " " + query["phone"];
        }
    }

    public static void Main(string[] args)
    {
        new SmsGateway(int.Parse(args[0]), args[1]);
        Thread.Sleep(Timeout.Infinite);
    }
}
