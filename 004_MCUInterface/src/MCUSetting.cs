using TorreVik.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace MCUInterface
{
    /// <summary>
    /// One setting of the panel's MCU, read and written through the panel service's pipe
    /// "SeltaDor": a TorreVik.Entity.Message goes out as JSON, and the service answers with the
    /// MCU's data, a 4-byte int for a one-byte value.
    /// </summary>
    public class MCUSetting
    {
        private const string _pipeName = "SeltaDor";

        private const int _connectTimeout = 3000;

        private const int _answerTimeout = 10000;

        /* A one-byte command with '?' as its data reads the value */
        protected static readonly List<int> ReadQuery = new List<int> { Convert.ToInt32('?') };

        private readonly string _command;

        protected MCUSetting(string command)
        {
            _command = command;
        }

        protected int Get(List<int> query, ref int value)
        {
            byte[] answer;
            int status = Exchange(_command, query, out answer);
            if (status == (int)DefStatus.SELMERIA_SUCCESS)
            {
                value = BitConverter.ToInt32(answer, 0);
            }
            return status;
        }

        protected int Set(int value)
        {
            byte[] answer;
            return Exchange(_command, new List<int> { value }, out answer);
        }

        /// <summary>
        /// Sends one request to the service; answer receives the data of the MCU's reply.
        /// </summary>
        public static int Exchange(string command, List<int> value, out byte[] answer)
        {
            answer = null;
            Message request = new Message { Direction = MSG_DIRECTION.TO_SERVER, Type = command, Value = value };
            byte[] sendData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
            for (int attempt = 1; ; attempt++)
            {
                using (NamedPipeClientStream npClient = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut))
                {
                    try
                    {
                        npClient.Connect(_connectTimeout);
                    }
                    catch (Exception e) when (e is TimeoutException || e is IOException)
                    {
                        return (int)DefStatus.SELMERIA_SERVICE_NOT_FOUND;
                    }

                    MemoryStream recvData = new MemoryStream();
                    try
                    {
                        // The service reads the request in one read, and closes the pipe after its answer.
                        npClient.Write(sendData, 0, sendData.Length);
                        if (!npClient.CopyToAsync(recvData).Wait(_answerTimeout))
                        {
                            return (int)DefStatus.SELMERIA_NO_RESPONSE;
                        }
                    }
                    catch (Exception e) when (e is IOException || e is AggregateException)
                    {
                        // Off Windows, a connection made while the service closes its previous pipe
                        // is reset before the service reads it: that request is sent again.
                        if (recvData.Length == 0 && attempt < 3)
                        {
                            continue;
                        }
                        return (int)DefStatus.SELMERIA_NO_RESPONSE;
                    }

                    if (recvData.Length == 0)
                    {
                        return (int)DefStatus.SELMERIA_NO_RESPONSE;
                    }
                    answer = recvData.ToArray();
                    return (int)DefStatus.SELMERIA_SUCCESS;
                }
            }
        }
    }
}
