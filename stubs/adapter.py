#!/usr/bin/env python3
"""Stands in for the DotS adapter hardware.

Opens a pseudo-terminal, prints the path that the program opens as its serial port, and answers
the bus protocol as src/SerialInterface.cs speaks it: each command and each reply is one line
ending in "\\r". Run: python3 stubs/adapter.py [--link PATH] [--name NAME] [--version VERSION]
[--signal SIG=0|1]...
"""
import argparse
import os
import re
import tty

SIGNALS = ("RUN", "DIR", "BYP", "CTS", "RTS", "FLT")

parser = argparse.ArgumentParser()
parser.add_argument("--link", help="also make a symlink to the port at this path")
parser.add_argument("--name", default="ZL.S-F32", help="ZTC-F64 switches to ZL.S-F32 on F32")
parser.add_argument("--version", default="1.0")
parser.add_argument("--signal", action="append", default=[], help="a line set at start, e.g. FLT=1")
args = parser.parse_args()

name = args.name
signals = dict.fromkeys(SIGNALS, 0)
for setting in args.signal:
    signal, value = setting.split("=")
    signals[signal] = int(value)


def answer(command):
    global name
    if command == "F32":
        if name == "ZTC-F64":
            name = "ZL.S-F32"
        return "> ok"
    match = re.fullmatch(r"\$P(\d+)\?", command)
    if match:
        value = {"10": name, "11": args.version}.get(match.group(1))
        return command + ">Error2" if value is None else '$P%s="%s"' % (match.group(1), value)
    match = re.fullmatch(r"\$U([A-Z]+)(\?|=[01])", command)
    if match and match.group(1) in SIGNALS:
        if match.group(2) == "?":
            return "$U%s=%d" % (match.group(1), signals[match.group(1)])
        signals[match.group(1)] = int(match.group(2)[1])
        return command + ">OK"
    return command + ">Error2"


master, slave = os.openpty()
tty.setraw(slave)
path = os.ttyname(slave)
if args.link:
    if os.path.lexists(args.link):
        os.remove(args.link)
    os.symlink(path, args.link)
print(path, flush=True)

pending = b""
while True:
    pending += os.read(master, 1024)
    while b"\r" in pending:
        line, pending = pending.split(b"\r", 1)
        os.write(master, (answer(line.decode().strip()) + "\r").encode())
