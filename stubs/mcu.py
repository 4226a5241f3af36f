#!/usr/bin/env python3
"""Stand-in for the panel's MCU (a device), which the panel service reaches on a COM port.

Usage: mcu.py LINK PANEL_JSON

It opens a pty and links its slave side as LINK (COM<n> in the service's working folder), reads the
UART packets the service sends (attn, addr, three command letters, length, header checksum, then
length data bytes and a data checksum when length > 0), drops those whose checksums are wrong, and
answers the others in the same layout. PANEL_JSON holds the panel's starting values: one number for
each one-byte setting, the text of each information command, and the ECDIS RGB groups ("RGB").
Writes are kept in memory, so a later read returns what was written. Like a slow MCU, it sends a
reply's header first and its data MCU_REPLY_PAUSE seconds later (default 0).
"""
import json
import os
import sys
import time
import tty

TEXT_COMMANDS = ("SWI", "SNB", "CNB", "SWK", "TYP", "MAN", "PIS")
READ = ord("?")
PAUSE = float(os.environ.get("MCU_REPLY_PAUSE", "0"))


def packet_with(attn, addr, cmd, data):
    header = bytes([attn, addr]) + cmd + bytes([len(data)])
    packet = header + bytes([(0xFF - sum(header)) & 0xFF])
    if data:
        packet += data + bytes([(0xFF - sum(data)) & 0xFF])
    return packet


def take_packet(buf):
    """Returns (packet or None, rest of buf); skips bytes that can't start a valid header."""
    while len(buf) >= 7:
        if sum(buf[:7]) & 0xFF != 0xFF:
            buf = buf[1:]
            continue
        length = buf[5]
        end = 7 + length + (1 if length else 0)
        if len(buf) < end:
            return None, buf
        packet, buf = buf[:end], buf[end:]
        data = packet[7:7 + length]
        if length and (0xFF - sum(data)) & 0xFF != packet[-1]:
            print("mcu: data checksum wrong, dropped %s" % packet.hex(), file=sys.stderr)
            continue
        return packet, buf
    return None, buf


def answer(state, packet):
    cmd = packet[2:5].decode("ascii")
    data = packet[7:7 + packet[5]]
    if cmd in TEXT_COMMANDS:
        reply = state[cmd].encode("ascii")
    elif cmd == "DL?":
        reply = bytes([len(state["RGB"])])
    elif cmd == "DLN":
        reply = ("%02d" % data[0] + state["RGB"][data[0]]).encode("ascii")
    elif cmd not in state:
        print("mcu: unknown command %s" % cmd, file=sys.stderr)
        return None
    elif cmd == "TCB" and len(data) == 2:
        reply = bytes([data[0], state[cmd]])
    else:
        # A write, but for '?', which reads (BLI reads with no data).
        if data and (cmd == "BLI" or data[0] != READ):
            state[cmd] = data[0]
        reply = bytes([state[cmd]])
    return packet_with(packet[0], packet[1], packet[2:5], reply)


def main():
    link, panel_file = sys.argv[1], sys.argv[2]
    with open(panel_file) as f:
        state = json.load(f)
    master, slave = os.openpty()
    # The slave stays open here too, so the service may close and reopen the port.
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    buf = b""
    while True:
        buf += os.read(master, 256)
        packet, buf = take_packet(buf)
        while packet is not None:
            reply = answer(state, packet)
            if reply:
                os.write(master, reply[:7])
                time.sleep(PAUSE)
                os.write(master, reply[7:])
            packet, buf = take_packet(buf)


if __name__ == "__main__":
    main()
