/*
 * Exercises remote access over real loopback sockets, with the test acting as the phone and as the
 * operator. InitializeAsync activates operators, enables the RemoteAccess module and signs the
 * admin in. It then stores a free port in the settings before enabling remote access, and keeps
 * the app key and port for Phone. Phone performs the app-key handshake and then exchanges framed
 * protobuf messages whose reply type is the request type plus one. The tests cover token and PIN
 * login with planner reads, a busy port, revocation and a wrong app key, and LAN pairing through a
 * UDP beacon and length-prefixed JSON. DisposeAsync clears the beacon variable and stops the
 * pairing server and API host before disposing the provider and host.
 */
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using EntglDb.Network.Protocol;
using ErrorOr;
using Google.Protobuf;
using Lorrenix.Application.Appointments.Commands.CreateAppointment;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Operators.Commands.ActivateOperatorsModule;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Operators.Commands.LoginOperator;
using Lorrenix.Application.RemoteAccess;
using Lorrenix.Application.RemoteAccess.Commands.DisableRemoteAccess;
using Lorrenix.Application.RemoteAccess.Commands.EnableRemoteAccess;
using Lorrenix.Application.RemoteAccess.Commands.RegisterRemoteClient;
using Lorrenix.Application.RemoteAccess.Commands.RevokeRemoteClient;
using Lorrenix.Application.RemoteAccess.Commands.StartLanPairing;
using Lorrenix.Application.RemoteAccess.Queries.GetRegisteredClients;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;
using Lorrenix.Infrastructure.RemoteAccess;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Lorrenix.Tests.Persistence;
using Microsoft.Extensions.DependencyInjection;
using Synaptrix;

namespace Lorrenix.Tests.RemoteAccess;

/// <summary>
/// The desktop composed with AddRemoteAccess on the Persistence store, remote access enabled by its
/// command on a free port; the test plays the phone on 127.0.0.1.
/// </summary>
public sealed class RemoteAccessTests : IAsyncLifetime
{
    /// <summary>
    /// The same PIN activates the operators module and signs the admin in, both locally and from
    /// the phone.
    /// </summary>
    private const string Pin = "4821";

    private readonly PersistenceHost _host = new()
    {
        Register = sc =>
        {
            sc.AddRemoteAccess();
            // The signature-credits delegate answers null for every call.
            sc.AddSingleton(new LiteSignatureCreditsDelegate((_, _) => Task.FromResult<int?>(null)));
        },
    };
    private ServiceProvider _sp = null!;
    private ISender _sender = null!;
    private string _appKey = "";
    private int _port;

    public async Task InitializeAsync()
    {
        // Appointments is enabled at open so the weekly planner has appointments to return.
        _sp = await _host.OpenAsync(enable: LorrenixModule.Appointments);
        _sender = _sp.GetRequiredService<ISender>();
        await Ok(_sender.Send(new ActivateOperatorsModuleCommand(Pin)));
        Assert.False((await _sp.GetRequiredService<IModuleRegistry>().SetEnabledAsync(LorrenixModule.RemoteAccess, true)).IsError);
        await Ok(_sender.Send(new LoginOperatorCommand(OperatorId.Admin.Value, Pin)));

        var store = _sp.GetRequiredService<IRemoteAccessSettingsStore>();
        var settings = await store.GetOrCreateAsync();
        // The port is chosen and saved before EnableRemoteAccessCommand, so the listener starts on
        // it. The app key and port are read from the same settings object afterwards.
        settings.LocalPort = FreePort();
        await store.SaveAsync(settings);
        await Ok(_sender.Send(new EnableRemoteAccessCommand()));
        (_appKey, _port) = (settings.AppKey.ToString(), settings.LocalPort);
    }

    public async Task DisposeAsync()
    {
        // The beacon variable is cleared first so it does not carry over into the next test. Both
        // servers are then stopped before the provider that owns them is disposed.
        Environment.SetEnvironmentVariable("LORRENIX_LAN_PAIRING_BEACON", null);
        await _sp.GetRequiredService<ILanPairingServer>().StopAsync();
        await _sp.GetRequiredService<IRemoteApiHost>().StopAsync();
        await _sp.DisposeAsync();
        _host.Dispose();
    }

    [Fact]
    public async Task A_registered_client_authenticates_logs_an_operator_in_with_the_pin_and_reads_the_weekly_planner()
    {
        var monday = new DateTimeOffset(2025, 5, 5, 9, 0, 0, TimeSpan.FromHours(2));
        // The appointment falls on the day after the Monday that starts the first requested week,
        // so it belongs to that week and not to the following one.
        await Ok(_sender.Send(new CreateAppointmentCommand("Mario Rossi", null, null, null, null, monday.AddDays(1), monday.AddDays(1).AddHours(1), null, null, [])));
        var token = (await Ok(_sender.Send(new RegisterRemoteClientCommand("Telefono di Anna")))).PlainToken;

        await using var phone = await Phone.ConnectAsync(_port, _appKey);
        var planner = new GetWeeklyPlannerRequest { WeekStart = "2025-05-05" };
        // Before token auth, planner requests are answered with the "operator not authenticated"
        // error rather than data.
        Assert.Equal("Operatore non autenticato.", (await phone.SendAsync(LiteMessageType.GetWeeklyPlannerReq, planner, GetWeeklyPlannerResponse.Parser)).ErrorMessage);

        // The order matters: token auth first, then a wrong PIN that must fail, then the right PIN
        // that must succeed.
        Assert.True((await phone.SendAsync(RemoteMessageType.AuthReq, new AuthRequest { Token = token }, AuthResponse.Parser)).Success);
        var login = new OperatorAuthRequest { OperatorId = OperatorId.Admin.Value.ToString(), Pin = "1111" };
        Assert.False((await phone.SendAsync(LiteMessageType.OperatorAuthReq, login, OperatorAuthResponse.Parser)).Success);
        login.Pin = Pin;
        Assert.True((await phone.SendAsync(LiteMessageType.OperatorAuthReq, login, OperatorAuthResponse.Parser)).Success);

        var week = await phone.SendAsync(LiteMessageType.GetWeeklyPlannerReq, planner, GetWeeklyPlannerResponse.Parser);
        Assert.True(week.Success, week.ErrorMessage);
        Assert.Contains("Mario Rossi", week.PlannerJson);
        // The following week's planner must not include the appointment.
        Assert.DoesNotContain("Mario Rossi", (await phone.SendAsync(LiteMessageType.GetWeeklyPlannerReq,
            new GetWeeklyPlannerRequest { WeekStart = "2025-05-12" }, GetWeeklyPlannerResponse.Parser)).PlannerJson);

        // The anamnesis summary typed on the phone replaces the consult reason's description only.
        var patient = await Ok(_sender.Send(new CreatePersonCustomerCommand("Anna", "Verdi")));
        var profiles = _sp.GetRequiredService<IPatientClinicalProfileRepository>();
        // The clinical file is opened and saved straight through the domain and repository, with a
        // consult reason that has both a description and a duration.
        var file = PatientClinicalProfile.Open(PatientClinicalProfileId.New(), new CustomerId(Ulid.Parse(patient.Id)), OperatorId.Admin, ProfessionalProfile.Osteopata).Value;
        file.ApplyChanges(ClinicalComponents.Empty with { MotivoConsulto = new MotivoConsulto("lombalgia", Duration: "3 mesi") }, OperatorId.Admin);
        Assert.False((await profiles.AddAsync(file)).IsError);
        var summary = new UpdatePatientFieldRequest { CustomerId = patient.Id, FieldName = "AnamnesisSummary", Value = "lombalgia acuta" };
        Assert.True((await phone.SendAsync(LiteMessageType.UpdatePatientFieldReq, summary, UpdatePatientFieldResponse.Parser)).Success);
        var reason = (await profiles.GetByIdAsync(file.Id)).Value.Components.MotivoConsulto!;
        // The phone's update must replace only the description; the duration stays as stored.
        Assert.Equal(("lombalgia acuta", "3 mesi"), (reason.Description, reason.Duration));
    }

    [Fact]
    public async Task Enabling_on_a_port_in_use_leaves_remote_access_off_and_the_next_enable_starts_the_listener()
    {
        // Remote access is disabled first so its listener releases the port. A second listener
        // then holds the same port, and enabling must throw SocketException and leave IsEnabled
        // false.
        await Ok(_sender.Send(new DisableRemoteAccessCommand()));
        var busy = new TcpListener(IPAddress.Any, _port);
        busy.Start();
        await Assert.ThrowsAsync<SocketException>(async () => await _sender.Send(new EnableRemoteAccessCommand()));
        busy.Stop();
        Assert.False((await _sp.GetRequiredService<IRemoteAccessSettingsStore>().GetOrCreateAsync()).IsEnabled);

        // Once the blocking listener is stopped, the next enable must succeed and leave the host
        // running.
        await Ok(_sender.Send(new EnableRemoteAccessCommand()));
        Assert.True(_sp.GetRequiredService<IRemoteApiHost>().IsRunning);
    }

    [Fact]
    public async Task A_revoked_token_is_refused_and_a_wrong_app_key_fails_the_handshake()
    {
        var token = (await Ok(_sender.Send(new RegisterRemoteClientCommand("Tablet")))).PlainToken;
        // The first connection authenticates with the token and is disposed at the end of its
        // statement.
        await using (var phone = await Phone.ConnectAsync(_port, _appKey))
            Assert.True((await phone.SendAsync(RemoteMessageType.AuthReq, new AuthRequest { Token = token }, AuthResponse.Parser)).Success);

        // The only registered client is revoked by its id. The same token on a new connection must
        // then be refused with that exact message.
        var client = Assert.Single(await Ok(_sender.Send(new GetRegisteredClientsQuery())));
        await Ok(_sender.Send(new RevokeRemoteClientCommand(client.Id)));

        await using (var phone = await Phone.ConnectAsync(_port, _appKey))
        {
            var refused = await phone.SendAsync(RemoteMessageType.AuthReq, new AuthRequest { Token = token }, AuthResponse.Parser);
            Assert.Equal((false, "Invalid or revoked token."), (refused.Success, refused.ErrorMessage));
        }

        // A random app key makes the handshake fail, and ConnectAsync throws
        // InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Phone.ConnectAsync(_port, Guid.NewGuid().ToString()));
    }

    [Fact]
    public async Task A_LAN_pairing_request_with_the_code_shown_on_the_phone_is_accepted_and_gets_a_token_a_wrong_code_is_rejected()
    {
        // A UDP client on a loopback ephemeral port receives the beacon. Its endpoint is put in
        // the environment before pairing starts, and the test expects the announcement there.
        using var beacon = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        Environment.SetEnvironmentVariable("LORRENIX_LAN_PAIRING_BEACON", beacon.Client.LocalEndPoint!.ToString());
        var started = await Ok(_sender.Send(new StartLanPairingCommand()));
        Assert.Equal((_appKey, _port), (started.AppKey, started.TcpPort));

        // The announcement is JSON carrying the machine name under "n" and the pairing port under
        // "p". The receive is bounded at 30 seconds so a missing beacon fails rather than hangs.
        var announce = JsonNode.Parse((await beacon.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(30))).Buffer)!;
        Assert.Equal(Environment.MachineName, (string?)announce["n"]);
        var pairingPort = (int)announce["p"]!;

        // The operator accepts only when the code on the desktop is the one the phone shows.
        const string shownOnPhone = "482 913";
        var server = _sp.GetRequiredService<ILanPairingServer>();
        // Plays both sides: it sends a pairing request with a device name and code as the phone,
        // then waits for the server to surface it. As the operator, it accepts only when the code
        // equals the shown code with its space removed ("482 913" becomes "482913"), registering a
        // client for the device. Otherwise it rejects. Either way it returns the server's JSON
        // reply.
        async Task<JsonNode> PairAsync(string code)
        {
            using var tcp = new TcpClient();
            await tcp.ConnectAsync(IPAddress.Loopback, pairingPort);
            var stream = tcp.GetStream();
            await WriteJsonAsync(stream, new { t = 2, n = "Pixel di Anna", c = code });

            var request = await server.WaitForPairingRequestAsync().WaitAsync(TimeSpan.FromSeconds(30));
            if (request.PairingCode == shownOnPhone.Replace(" ", ""))
            {
                var registered = await Ok(_sender.Send(new RegisterRemoteClientCommand(request.DeviceName)));
                await server.SendAcceptAsync(request, registered.PlainToken, started.AppKey, started.TcpPort);
            }
            else
                await server.SendRejectAsync(request);
            return await ReadJsonAsync(stream);
        }

        // A wrong code gets ok false, no token, and no registered client.
        var rejected = await PairAsync("000000");
        Assert.Equal((false, null), ((bool)rejected["ok"]!, (string?)rejected["tok"]));
        Assert.Empty(await Ok(_sender.Send(new GetRegisteredClientsQuery())));

        // The accepted reply carries ok, the app key under "k", the port under "p" and the token
        // under "tok". The registered device takes the name sent in the request.
        var accepted = await PairAsync("482913");
        Assert.Equal((true, _appKey, _port), ((bool)accepted["ok"]!, (string?)accepted["k"], (int)accepted["p"]!));
        Assert.Equal("Pixel di Anna", Assert.Single(await Ok(_sender.Send(new GetRegisteredClientsQuery()))).DeviceName);

        // The key, port and token from the pairing reply are enough for a full connection and
        // authentication.
        await using var phone = await Phone.ConnectAsync((int)accepted["p"]!, (string)accepted["k"]!);
        var auth = await phone.SendAsync(RemoteMessageType.AuthReq, new AuthRequest { Token = (string)accepted["tok"]! }, AuthResponse.Parser);
        Assert.True(auth.Success);
    }

    /// <summary>
    /// Awaits a sent command, fails the test with the first error's description if it errored, and
    /// otherwise returns the value.
    /// </summary>
    private static async Task<T> Ok<T>(ValueTask<ErrorOr<T>> sent)
    {
        var result = await sent;
        Assert.False(result.IsError, result.IsError ? result.FirstError.Description : null);
        return result.Value;
    }

    /// <summary>
    /// Binding port 0 on loopback lets the system assign a free port, which is read and released at
    /// once. It stays free only until something else binds it.
    /// </summary>
    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// Writes a 4-byte big-endian length and then the UTF-8 JSON. For example, a 20-byte body is
    /// preceded by the bytes 00 00 00 14.
    /// </summary>
    private static async Task WriteJsonAsync(Stream stream, object value)
    {
        var json = JsonSerializer.SerializeToUtf8Bytes(value);
        var header = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(header, json.Length);
        await stream.WriteAsync(header);
        await stream.WriteAsync(json);
    }

    /// <summary>
    /// Reads the 4-byte length, then exactly that many bytes. ReadExactlyAsync throws if the stream
    /// ends early.
    /// </summary>
    private static async Task<JsonNode> ReadJsonAsync(Stream stream)
    {
        var header = new byte[4];
        await stream.ReadExactlyAsync(header);
        var json = new byte[BinaryPrimitives.ReadInt32BigEndian(header)];
        await stream.ReadExactlyAsync(json);
        return JsonNode.Parse(json)!;
    }

    /// <summary>The companion app: the network handshake with the app key, then request/response frames.</summary>
    private sealed class Phone : IAsyncDisposable
    {
        private readonly TcpClient _tcp;
        private readonly NetworkStream _stream;

        /// <summary>
        /// The network stream is taken once here and shared by every later send and read.
        /// </summary>
        private Phone(TcpClient tcp) => (_tcp, _stream) = (tcp, tcp.GetStream());

        /// <exception cref="InvalidOperationException">The handshake was refused.</exception>
        public static async Task<Phone> ConnectAsync(int port, string appKey)
        {
            var tcp = new TcpClient();
            await tcp.ConnectAsync(IPAddress.Loopback, port);
            var phone = new Phone(tcp);
            await FrameCodec.WriteAsync(phone._stream, Handshake.RequestType, Handshake.EncodeRequest("phone", appKey));
            var reply = (await FrameCodec.ReadAsync(phone._stream))!.Value;
            if (!Handshake.DecodeResponse(reply.Payload).Accepted)
            {
                await phone.DisposeAsync();
                throw new InvalidOperationException("Handshake refused.");
            }
            return phone;
        }

        public async Task<T> SendAsync<T>(Enum type, IMessage request, MessageParser<T> parser) where T : IMessage<T>
        {
            // The enum value becomes the frame type. The reply must carry that type plus one, so a
            // request of type 5 expects a reply of type 6, before the payload is parsed.
            await FrameCodec.WriteAsync(_stream, Convert.ToInt32(type), request.ToByteArray());
            var reply = (await FrameCodec.ReadAsync(_stream))!.Value;
            Assert.Equal(Convert.ToInt32(type) + 1, reply.MessageType);
            return parser.ParseFrom(reply.Payload);
        }

        /// <summary>
        /// Disposing the TcpClient also closes the stream taken from it.
        /// </summary>
        public ValueTask DisposeAsync()
        {
            _tcp.Dispose();
            return ValueTask.CompletedTask;
        }
    }
}
