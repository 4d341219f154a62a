// Stand-in for VIGIL Connect, the directory and relay service that finds recorders by alias. It listens on
// 127.0.0.1:$ZENTADEX_VC_PORT (default 22700), speaks the data-port wire format and answers eEasyLinkCommand by
// SubCommand. It learns recorders from their own reports (SubCommand 0), keeps them by serial number in
// $ZENTADEX_RUN/vigilconnect.json and answers from them; it relays no video. The regions are the lines of
// regions.txt beside it. Its customer sign-in always refuses.
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using ZentaDex.Net;

int port = int.TryParse(Environment.GetEnvironmentVariable("ZENTADEX_VC_PORT"), out int p) ? p : 22700;
string file = Path.Combine(Environment.GetEnvironmentVariable("ZENTADEX_RUN") ?? "/tmp/zentadex/run", "vigilconnect.json");
string[] regions = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "regions.txt")).Where(l => l.Trim() != "").ToArray();
var recorders = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file))! : new();
var gate = new SemaphoreSlim(1);

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"VIGIL Connect stand-in listening on 127.0.0.1:{port}");
while (true)
{
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(async () =>
    {
        using (client)
        {
            try
            {
                using NetworkStream stream = client.GetStream();
                VigilParser request = (await VigilSocket.ReceiveParserAsync(stream, 30))!;
                string peer = ((IPEndPoint)client.Client.RemoteEndPoint!).Address.MapToIPv4().ToString();
                await gate.WaitAsync();
                VigilRequest answer;
                try { answer = await Answer(request, peer); } finally { gate.Release(); }
                await stream.WriteAsync(VigilSocket.PrepareVigilRequestData(answer));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
        }
    });
}

async Task<VigilRequest> Answer(VigilParser request, string peer)
{
    var answer = new VigilRequest { ServerCommand = VigilRequest.Command.eEasyLinkCommand };
    string sub = request.Field("SubCommand");
    Console.WriteLine($"{request.Field("Command")} SubCommand {sub}");
    // A recorder is named by its serial number, sent as MAC, SerialNumber or (for the status) its alias.
    string id = request.Field("MAC", request.Field("SerialNumber"));
    Dictionary<string, string>? recorder = recorders.GetValueOrDefault(id);
    Dictionary<string, string>? ByAlias(string alias) =>
        alias == "" ? null : recorders.Values.FirstOrDefault(r => string.Equals(r.GetValueOrDefault("Alias"), alias, StringComparison.OrdinalIgnoreCase));
    int result = 0;
    switch (sub)
    {
        case "0":   // eEZUpdateInformation: the recorder's own report.
            string serial = request.Field("SerialNumber", id);
            recorder = recorders.GetValueOrDefault(serial) ?? new();
            foreach (string name in request.FieldNames.Where(n => n is not ("Command" or "SubCommand")))
                recorder[name] = request.Field(name);
            recorder["ExternalIP"] = peer;
            recorders[serial] = recorder;
            Save();
            result = 1;
            break;
        case "2":   // eEZGetConnectInformation: where the recorder of an alias is.
            if (ByAlias(request.Field("Alias")) is { } found)
            {
                answer.AddParam("IP", found.GetValueOrDefault("IP", ""));
                answer.AddParam("DataPort", found.GetValueOrDefault("DataPort", ""));
                result = 1;
            }
            break;
        case "3":   // eEZCheckAlias: 1 when the alias is free or this recorder's, 0 when another recorder holds it.
            result = recorders.Any(r => r.Key != id && string.Equals(r.Value.GetValueOrDefault("Alias"), request.Field("Alias"), StringComparison.OrdinalIgnoreCase)) ? 0 : 1;
            break;
        case "4":   // eEZCheckConnection: can the relay reach the recorder on that port?
            if (recorder != null && int.TryParse(request.Field("Port"), out int checkPort))
                result = request.Field("CheckServer") == "1"
                    ? (await VigilSocket.GetParserAsync(recorder.GetValueOrDefault("IP", ""), checkPort, new VigilRequest { ServerCommand = VigilRequest.Command.eCheckServer }, 10))?.Field("Result") == "OK" ? 1 : 0
                    : await Reaches(recorder.GetValueOrDefault("IP", ""), request.Field("Port")) ? 1 : 0;
            break;
        case "12":   // eEZGetServerRegionList
            foreach (string region in regions)
                answer.AddParam("location", region);
            return answer;
        case "13":   // eEZUpdateServerRegion: a known recorder, a listed region.
            if (recorder != null && regions.Contains(request.Field("Location")))
            {
                recorder["location"] = request.Field("Location");
                Save();
                result = 1;
            }
            break;
        case "14":   // eEZGetServerRegion
            answer.AddParam("location", recorder?.GetValueOrDefault("location", "") ?? "");
            result = recorder != null ? 1 : 0;
            break;
        case "19":   // eEZGetDeviceStatus: from the report; the recorder's ports are tried now.
            recorder ??= ByAlias(id);
            if (recorder != null)
            {
                string ip = recorder.GetValueOrDefault("IP", "");
                answer.AddParam("internal_ip", ip);
                answer.AddParam("external_ip", recorder.GetValueOrDefault("ExternalIP", ""));
                answer.AddParam("data_online", await Reaches(ip, recorder.GetValueOrDefault("DataPort", "")) ? "1" : "0");
                answer.AddParam("http_online", await Reaches(ip, recorder.GetValueOrDefault("HTTPPort", "")) ? "1" : "0");
                // This relay holds no connection of the recorder's and relays nothing: it is the relay address.
                answer.AddParam("tcp_online", "0");
                answer.AddParam("relay_address", "127.0.0.1");
                answer.AddParam("relay_port", port.ToString());
                result = 1;
            }
            break;
        case "20":   // eEZValidateCustomerLogin: the sign-in service always refuses.
            break;
    }
    answer.AddParam("Result", result.ToString());
    return answer;
}

static async Task<bool> Reaches(string ip, string port)
{
    if (ip == "" || !int.TryParse(port, out int p) || p <= 0)
        return false;
    try
    {
        using var client = new TcpClient();
        using var timeout = new CancellationTokenSource(5000);
        await client.ConnectAsync(ip, p, timeout.Token);
        return true;
    }
    catch (Exception)
    {
        return false;
    }
}

void Save()
{
    Directory.CreateDirectory(Path.GetDirectoryName(file)!);
    File.WriteAllText(file, JsonSerializer.Serialize(recorders));
}
