/*
 * Binds the JSON keys COM, ATTN, ADDR, LEN_INDEX and COMMAND to fields through Newtonsoft
 * attributes, with COMMAND as a string array.
 */
using Newtonsoft.Json;

namespace TorreVik.Entity
{ 
    public class PacketFormat
    {
        [JsonProperty("COM")]
        public int Com;

        [JsonProperty("ATTN")]
        public int Attn;

        [JsonProperty("ADDR")]
        public int Addr;

        [JsonProperty("LEN_INDEX")]
        public int LenIndex;

        [JsonProperty("COMMAND")]
        public string[] Command;
    }

}
