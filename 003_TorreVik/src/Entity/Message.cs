/*
 * Holds one message's direction, type, integer values, raw bytes and a format code. MSG_Formate
 * names INTEGER and STRING, but Formate itself stores a plain int.
 */
using System;
using System.Collections.Generic;

namespace TorreVik.Entity
{
    public class Message
    {
        public MSG_DIRECTION Direction { get; set; }

        public string Type { get; set; }

        public List<int> Value { get; set; }

        public byte[] Data { get; set; }
        public int Formate { get; set; }

        public enum MSG_Formate
        {
            INTEGER,
            STRING
        }
    }

}
