/*
 * Describes one command as loaded from JSON through Newtonsoft attributes: its type name, command
 * values, data length and receive-packet length.
 */
using TorreVik.Entity;
using Newtonsoft.Json;
using System;

namespace TorreVik.Entity
{ 
    public class Command
    {
        [JsonProperty("TYPE")]
        public string Type;

        [JsonProperty("CMD_VAL")]
        public int[] CommandValue;

        [JsonProperty("DATA_LEN")]
        public int DataLen;

        [JsonProperty("RECV_PACKET_LEN")]
        public int RecvPacketLen;
    }

}
