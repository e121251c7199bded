#!/usr/bin/env python3
"""Stand-in for an RT100v8 RFID reader (a device) on a serial port.

usage: rt100v8.py PORT COMMAND...
Opens a pseudo-terminal pair, links its near end as PORT (e.g. COM3) in the working directory, where
Mono opens the serial port of that name, runs COMMAND, and until COMMAND ends answers the reader's
protocol on the far end: frames FE 00 <payload> FE 01, each FE of the payload doubled.
"""
import os, pty, select, subprocess, sys, tty

APPLICATION = bytes([0x08, 0x01])  # id and version of the application loaded in this reader


def answer(payload, memory):
    print('frame:', payload.hex(' ') or '(ping)', flush=True)
    if not payload:
        return b'\x80'
    if payload[0] == 0x04:
        return b'\x84' + APPLICATION
    if payload[0] == 0x05 and len(payload) == 33:
        memory[:] = [payload[1:17], payload[17:33]]
        print('stored:', ' / '.join(repr(line.decode('latin-1')) for line in memory), flush=True)
        return b'\x85'
    if payload[0] == 0x03:
        print('command:', payload[1:].hex(' '), flush=True)
    return b''


def main(port, command):
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(port):
        os.remove(port)
    os.symlink(os.ttyname(slave), port)
    program = subprocess.Popen(command)
    frame, escape, memory = None, False, []
    try:
        while program.poll() is None:
            if not select.select([master], [], [], 0.2)[0]:
                continue
            for b in os.read(master, 1024):
                if escape:
                    escape = False
                    if b == 0x00:
                        frame = bytearray()
                    elif b == 0x01 and frame is not None:
                        os.write(master, answer(bytes(frame), memory))
                        frame = None
                    elif b == 0xFE and frame is not None:
                        frame.append(b)
                elif b == 0xFE:
                    escape = True
                elif frame is not None:
                    frame.append(b)
    finally:
        if program.poll() is None:
            program.terminate()
        os.remove(port)


if __name__ == '__main__':
    main(sys.argv[1], sys.argv[2:])
