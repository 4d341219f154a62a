using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ZentaDex.Net;

/// <summary>
/// Async TCP socket operations for communicating with ZentaDex and encoding/decoding data in Vigil protocol.
/// </summary>
public static class VigilSocket
{
    #region PUBLIC

    /// <summary>
    /// Asynchronously sends a request to the ZentaDex and returns a <see cref="VigilParser"/>.
    /// Returns null if any errors occur.
    /// </summary>
    /// <param name="host">The host address to connect to.</param>
    /// <param name="port">The port number to connect to.</param>
    /// <param name="request">The <see cref="VigilRequest"/> to include in the request.</param>
    /// <param name="timeoutSeconds">Optional integer with seconds until a timeout occurs. Pass 0 to disable the timeout.</param>
    /// <returns>A <see cref="VigilParser"/> object containing the parsed response.</returns>
    public static async Task<VigilParser?> GetParserAsync(string host, int port, VigilRequest request, int timeoutSeconds = 60, Action<int, int>? progressCallback = null, int progressBytesPerTick = 100 * 1024, CancellationToken cancelToken = default)
    {
        try
        {
            if (VigilConnect.IsTunnelAddress(host))
                return await TunnelGetParserAsync(host, port, request, timeoutSeconds, progressCallback, progressBytesPerTick, cancelToken);

            // Create an async socket, connecting to the server
            using Socket sock = new(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            using CancellationTokenSource timeoutCancel = CancellationTokenSource.CreateLinkedTokenSource(cancelToken);

            if (timeoutSeconds > 0)
                timeoutCancel.CancelAfter(timeoutSeconds * 1000);

            await sock.ConnectAsync(host, port, timeoutCancel.Token);

            // Prepare request
            byte[] requestData = [];
            await Task.Run(() => requestData = PrepareVigilRequestData(request), cancelToken);

            var sendData = new ReadOnlyMemory<byte>(requestData);

            // When a progress Action is given, we send the data in chunks
            if (progressCallback != null)
            {
                // Tell the caller we're about to start
                progressCallback(0, sendData.Length);

                // Defensive programming to avoid an infinite loop
                progressBytesPerTick = Math.Max(progressBytesPerTick, 1);

                int totalBytesSent = 0;

                while (totalBytesSent < sendData.Length)
                {
                    // Send the next chunk, break out if we failed to send it all (failed early means we are about to quit anyway)
                    int intLastSent = await sock.SendAsync(sendData.Slice(totalBytesSent, Math.Min(progressBytesPerTick, sendData.Length - totalBytesSent)), SocketFlags.None, cancelToken);
                    if (intLastSent <= 0)
                        break;

                    totalBytesSent += intLastSent;

                    // Tell the caller we sent something
                    progressCallback(totalBytesSent, sendData.Length);
                }
            }
            else
            {
                // Otherwise, just send it all at once
                await sock.SendAsync(sendData, SocketFlags.None, cancelToken);
            }

            // Wrap the socket in a stream for easier asynchronous reading, get a parser for the response
            using NetworkStream stream = new(sock);
            return await ReceiveParserAsync(stream, timeoutSeconds, cancelToken);
        }
        catch (Exception)
        {
        }

        return null;
    }

    /// <summary>
    /// Asynchronously receives a response from the given stream and returns a <see cref="VigilParser"/>.
    /// Throws Exceptions if any errors occur.
    /// </summary>
    /// <param name="stream">The Stream to read from.</param>
    /// <param name="timeoutSeconds">Optional integer with seconds until a timeout occurs. Pass 0 to disable the timeout.</param>
    /// <returns>A <see cref="VigilParser"/> object containing the parsed response.</returns>
    public static async Task<VigilParser?> ReceiveParserAsync(Stream stream, int timeoutSeconds = 60, CancellationToken cancelToken = default)
    {
        // Read header
        string header = await ReadHeaderAsync(stream, timeoutSeconds, cancelToken);
        if (string.IsNullOrEmpty(header))
            throw new Exception("Invalid or empty header received.");

        // Parse header
        if (!int.TryParse(header.AsSpan(2, header.Length - 4), out int payloadLength) || payloadLength <= 0)
            throw new Exception("Invalid header received.");

        // Read payload
        byte[] bufPayload = new byte[payloadLength];
        int intRead = await ReadStreamBytesAsync(stream, bufPayload, bufPayload.Length, timeoutSeconds, cancelToken);
        if (intRead != bufPayload.Length)
            throw new Exception("Incomplete payload received.");

        // Initial parse of payload
        var p = new VigilParser { Data = Encoding.Default.GetString(bufPayload) };
        p.DataEnd();

        if (p.Field("Command", "") == VigilRequest.CommandString(VigilRequest.Command.eCompressedRequest))
        {
            // Parse compressed payload header
            if (!int.TryParse(p.Field("CompressedLength", ""), out int compressedLength) || !int.TryParse(p.Field("UncompressedLength", ""), out int uncompressedLength) || compressedLength <= 0 || uncompressedLength <= 0)
                return null;

            // Read compressed payload and replace with decompressed
            byte[] bufCompressedPayload = new byte[compressedLength];
            if (await ReadStreamBytesAsync(stream, bufCompressedPayload, compressedLength, timeoutSeconds, cancelToken) != compressedLength)
                throw new Exception("Incomplete payload received.");

            return DecompressParser(bufCompressedPayload);
        }

        return p;
    }

    /// <summary>
    /// Prepares and returns a request to be included in a data transfer.
    /// </summary>
    /// <param name="request">The <see cref="VigilRequest"/> to include in the request.</param>
    /// <param name="compress">Whether to send the request as a compressed envelope.</param>
    /// <returns>The encoded request bytes.</returns>
    public static byte[] PrepareVigilRequestData(VigilRequest request, bool compress = false)
    {
        // If compression requested, compress the payload
        if (compress)
        {
            using var uncompressed = new MemoryStream(Encoding.Default.GetBytes(request.Data));
            using var compressed = new MemoryStream();

            using (var compressor = new ZLibStream(compressed, CompressionLevel.Optimal))
            {
                uncompressed.CopyTo(compressor);
            }

            byte[] compressedBytes = compressed.ToArray();

            // Prepare compressed envelope for server parsers
            var compressedRequest = new VigilRequest { ServerCommand = VigilRequest.Command.eCompressedRequest };
            compressedRequest.AddParam("UncompressedLength", request.Data.Length.ToString());
            compressedRequest.AddParam("CompressedLength", compressedBytes.Length.ToString());

            string compressedHeader = $"[[{compressedRequest.Data.Length:0000000000}]]{compressedRequest.Data}";
            byte[] combined = new byte[compressedHeader.Length + compressedBytes.Length];

            Array.Copy(Encoding.Default.GetBytes(compressedHeader), combined, compressedHeader.Length);
            Array.Copy(compressedBytes, 0, combined, compressedHeader.Length, compressedBytes.Length);

            return combined;
        }

        return Encoding.Default.GetBytes($"[[{Encoding.Default.GetByteCount(request.Data):0000000000}]]{request.Data}");
    }
    #endregion

    #region PRIVATE

    private static async Task<VigilParser?> TunnelGetParserAsync(string host, int port, VigilRequest request, int timeoutSeconds, Action<int, int>? progressCallback = null, int progressBytesPerTick = 100 * 1024, CancellationToken cancelToken = default)
    {
        byte[] reqBytes;
        Socket? sock = new(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        try
        {
            // Connect through the relay server
            await TunnelConnect(sock, host, port, timeoutSeconds, cancelToken);

            // Generate the key for data encryption
            VigilNatCrypto.GeneratePrivateKey(out byte[] key, out byte[] encryptedKey);

            // Prepare request
            reqBytes = [];
            await Task.Run(() => reqBytes = Encoding.ASCII.GetBytes($"[[{request.Data.Length:0000000000}]]{request.Data}"), cancelToken);

            // Send request
            if (progressCallback != null)
            {
                // Tell the caller we're about to start
                ReadOnlyMemory<byte> sendData = new(reqBytes);
                progressCallback(0, sendData.Length);

                // Defensive programming to avoid an infinite loop
                progressBytesPerTick = Math.Max(progressBytesPerTick, 1);

                int totalBytesSent = 0;

                while (totalBytesSent < sendData.Length)
                {
                    // Send the next chunk, fail if it could not be sent
                    int bytesToSend = Math.Min(progressBytesPerTick, sendData.Length - totalBytesSent);
                    if (!await TunnelSendAsync(sock, sendData.Slice(totalBytesSent, bytesToSend).ToArray(), key, encryptedKey, cancelToken))
                        throw new Exception("Failed to send request");

                    totalBytesSent += bytesToSend;

                    // Tell the caller we sent something
                    progressCallback(totalBytesSent, sendData.Length);
                }
            }
            else if (!await TunnelSendAsync(sock, reqBytes, key, encryptedKey, cancelToken))
            {
                throw new Exception("Failed to send request");
            }

            // Get header
            byte[] bufHeader = new byte[14];
            if (!await TunnelReceiveAsync(sock, bufHeader, key, encryptedKey, timeoutSeconds, cancelToken))
                throw new Exception("Incomplete payload received.");

            string header = Encoding.ASCII.GetString(bufHeader);
            if (!int.TryParse(header.Substring(2, header.Length - 2 - 2), out int payloadLength) || payloadLength <= 0)
                throw new Exception("Invalid header received.");

            // Get payload
            byte[] bufPayload = new byte[payloadLength];
            if (!await TunnelReceiveAsync(sock, bufPayload, key, encryptedKey, timeoutSeconds, cancelToken))
                throw new Exception("Incomplete payload received.");

            // Parse payload
            var p = new VigilParser { Data = Encoding.Default.GetString(bufPayload) };
            p.DataEnd();

            if (p.Field("Command", "") == VigilRequest.CommandString(VigilRequest.Command.eCompressedRequest))
            {
                // Parse compressed payload header
                if (!int.TryParse(p.Field("CompressedLength", ""), out int compressedLength) || !int.TryParse(p.Field("UncompressedLength", ""), out int uncompressedLength) || compressedLength <= 0 || uncompressedLength <= 0)
                    return null;

                // Get compressed payload and replace with decompressed
                var bufCompressedPayload = new byte[compressedLength];
                if (!await TunnelReceiveAsync(sock, bufCompressedPayload, key, encryptedKey, timeoutSeconds, cancelToken))
                    throw new Exception("Incomplete payload received.");

                return DecompressParser(bufCompressedPayload);
            }

            return p;
        }
        finally
        {
            sock?.Dispose();
        }
    }

    private static async Task<string> ReadHeaderAsync(Stream stream, int timeoutSeconds, CancellationToken cancelToken = default)
    {
        try
        {
            byte[] buf = new byte[1];
            string header = "";
            do
            {
                int bytesRead;

                if (timeoutSeconds > 0)
                {
                    using var timeoutCancel = CancellationTokenSource.CreateLinkedTokenSource(cancelToken);
                    timeoutCancel.CancelAfter(timeoutSeconds * 1000);
                    bytesRead = await stream.ReadAsync(buf.AsMemory(0, 1), timeoutCancel.Token);
                    timeoutSeconds = 0; // After first read, get rid of timeout so that remaining reads can block forever
                }
                else
                {
                    bytesRead = await stream.ReadAsync(buf.AsMemory(0, 1), cancelToken);
                }

                if (bytesRead == 0)
                    break;

                if (buf[0] >= 0)
                {
                    header += Convert.ToChar(buf[0]);
                    if (header.Length > 4 && header.EndsWith("]]") && header.Contains("[["))
                        return header[header.IndexOf("[[")..];
                }

            } while (buf[0] >= 0);
        }
        catch (Exception)
        {
        }

        return "";
    }

    private static VigilParser DecompressParser(byte[] compressed)
    {
        using var buffer = new MemoryStream(compressed);
        using var deflator = new ZLibStream(buffer, CompressionMode.Decompress);
        using var reader = new StreamReader(deflator);
        var decompressed = new VigilParser { Data = reader.ReadToEnd() };
        decompressed.DataEnd();

        return decompressed;
    }

    private static async Task<int> ReadStreamBytesAsync(Stream stream, byte[] buffer, int readLength, int timeoutSeconds, CancellationToken cancelToken = default)
    {
        int bytesLeft = readLength;

        try
        {
            while (bytesLeft > 0)
            {
                int bytesRead;

                // Apply the timeout to the first read while waiting for data
                if (timeoutSeconds > 0)
                {
                    using var timeoutCancel = CancellationTokenSource.CreateLinkedTokenSource(cancelToken);
                    timeoutCancel.CancelAfter(timeoutSeconds * 1000);
                    bytesRead = await stream.ReadAsync(buffer.AsMemory(readLength - bytesLeft, bytesLeft), timeoutCancel.Token);
                    timeoutSeconds = 0; // After first read, get rid of timeout so that remaining reads can block forever
                }
                else
                {
                    bytesRead = await stream.ReadAsync(buffer.AsMemory(readLength - bytesLeft, bytesLeft), cancelToken);
                }

                if (bytesRead == 0)
                    break;

                bytesLeft -= bytesRead;
            }
        }
        catch (Exception)
        {
        }

        return readLength - bytesLeft;
    }

    #region TUNNEL

    private static async Task TunnelConnect(Socket sock, string host, int port, int timeoutSeconds, CancellationToken cancelToken = default)
    {
        string serial = host[3..host.IndexOf('@')];
        string host_address = host[(host.IndexOf('@') + 1)..host.IndexOf(':')];
        int host_port = int.Parse(host[(host.IndexOf(':') + 1)..]);

        using CancellationTokenSource timeoutCancel = CancellationTokenSource.CreateLinkedTokenSource(cancelToken);

        // Connect to the relay server
        if (timeoutSeconds > 0)
            timeoutCancel.CancelAfter(timeoutSeconds * 1000);
        await sock.ConnectAsync(host_address, host_port, timeoutCancel.Token);

        // Send ConnectTo message
        var msg = new VigilNatMessage
        {
            CommandType = VigilNatMessage.EnumNATCommand.ConnectTo,
            Alias = Encoding.ASCII.GetBytes(serial),
            Port = port
        };

        await sock.SendAsync(new ReadOnlyMemory<byte>(msg.ToBytes()), SocketFlags.None, cancelToken);

        // Listen for ConnectACK and send SocketConnect
        using var stream = new NetworkStream(sock);
        byte[] buf = new byte[VigilNatMessage.VIGIL_NAT_MESSAGE_SIZE];
        await ReadStreamBytesAsync(stream, buf, buf.Length, timeoutSeconds, cancelToken);

        var msgRes = VigilNatMessage.FromBytes(buf);
        if (msgRes.CommandType == VigilNatMessage.EnumNATCommand.ConnectACK)
        {
            var msgSock = new VigilNatMessage
            {
                CommandType = VigilNatMessage.EnumNATCommand.SocketConnect,
                Port = port,
                ID = sock.SendTimeout
            };

            await sock.SendAsync(new ReadOnlyMemory<byte>(msgSock.ToBytes()), SocketFlags.None, cancelToken);
        }
        else
        {
            throw new Exception("Relay server did not ACK");
        }
    }

    private static async Task<bool> TunnelSendAsync(Socket sock, byte[] data, byte[] key, byte[] encryptedKey, CancellationToken cancelToken = default)
    {
        var msg = new VigilNatMessage
        {
            CommandType = VigilNatMessage.EnumNATCommand.SocketSend,
            Port = data.Length,
            ID = 1,
            Serial = encryptedKey
        };

        byte[] msgBytes = msg.ToBytes();
        return await sock.SendAsync(new ReadOnlyMemory<byte>(msgBytes), SocketFlags.None, cancelToken) == msgBytes.Length
            && await sock.SendAsync(new ReadOnlyMemory<byte>(VigilNatCrypto.Encrypt(data, key)), SocketFlags.None, cancelToken) == data.Length;
    }

    private static async Task<bool> TunnelReceiveAsync(Socket sock, byte[] data, byte[] key, byte[] encryptedKey, int timeoutSeconds, CancellationToken cancelToken = default)
    {
        var msg = new VigilNatMessage
        {
            CommandType = VigilNatMessage.EnumNATCommand.SocketReceive,
            Port = data.Length,
            ID = 1,
            Serial = encryptedKey
        };

        byte[] msgBytes = msg.ToBytes();
        if (await sock.SendAsync(new ReadOnlyMemory<byte>(msgBytes), SocketFlags.None, cancelToken) == msgBytes.Length)
        {
            using var stream = new NetworkStream(sock);
            if (await ReadStreamBytesAsync(stream, data, data.Length, timeoutSeconds, cancelToken) == data.Length)
            {
                // Decrypt data
                VigilNatCrypto.Decrypt(data, key).CopyTo(data, 0);
                return true;
            }
        }

        return false;
    }

    #endregion TUNNEL

    #endregion PRIVATE
}
