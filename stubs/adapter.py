#!/usr/bin/env python3
"""Stands in for the DotS adapter hardware.

Opens a pseudo-terminal, prints the path that the program opens as its serial port, and answers
the bus protocol as src/SerialInterface.cs speaks it: each command and each reply is one line
ending in "\\r". Bus devices take their properties from src/device<TYPE>.txt.
Run: python3 stubs/adapter.py [--link PATH] [--name NAME] [--version VERSION]
[--signal SIG=0|1]... [--device ADDR:TYPE]...
"""
import argparse
import os
import re
import tty

SIGNALS = ("RUN", "DIR", "BYP", "CTS", "RTS", "FLT")
SRC = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src")

parser = argparse.ArgumentParser()
parser.add_argument("--link", help="also make a symlink to the port at this path")
parser.add_argument("--name", default="ZL.S-F32", help="ZTC-F64 switches to ZL.S-F32 on F32")
parser.add_argument("--version", default="1.0")
parser.add_argument("--signal", action="append", default=[], help="a line set at start, e.g. FLT=1")
parser.add_argument("--device", action="append", default=[], help="a bus device, e.g. 3:1")
args = parser.parse_args()

name = args.name
signals = dict.fromkeys(SIGNALS, 0)
for setting in args.signal:
    signal, value = setting.split("=")
    signals[signal] = int(value)


class Device:
    def __init__(self, type):
        self.type = type
        self.definitions = {}
        path = os.path.join(SRC, "device%s.txt" % type)
        if os.path.exists(path):
            with open(path) as file:
                for line in file:
                    fields = [field.strip() for field in line.split(",")]
                    default = "0" if fields[4] == "enum" else fields[5]
                    self.definitions[fields[0]] = (fields[3], fields[4], default)
        self.reset()

    def reset(self):
        self.values = {number: definition[2] for number, definition in self.definitions.items()}

    def read(self, number):
        """The value in the device's own text, or None for no such property."""
        fixed = {"0": self.type, "7": "0 0", "10": '"DOTS-%s"' % self.type, "11": '"%s"' % args.version}
        if number in fixed:
            return fixed[number]
        if number not in self.values:
            return None
        kind, value = self.definitions[number][1], self.values[number]
        if kind == "binary":
            return format(int(value), "b")
        return value if kind == "float" else str(int(value))

    def writable(self, number):
        return number in self.definitions and self.definitions[number][0] == "rw"


devices = {}
for setting in args.device:
    address, type = setting.split(":")
    devices[address] = Device(type)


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
    match = re.fullmatch(r"(\d+)P(\d+)\?", command)
    if match:
        device = devices.get(match.group(1))
        value = device.read(match.group(2)) if device else None
        if value is None:
            return command[:-1] + (">Error2" if device else ">Error9")
        return command[:-1] + "=" + value
    match = re.fullmatch(r"(\d+|\*)P(\d+)=(.+)", command)
    if match:
        address, number, value = match.groups()
        if address == "*":
            for device in devices.values():
                if device.writable(number):
                    device.values[number] = value
            return command + ">OK"
        device = devices.get(address)
        if device is None:
            return command + ">Error9"
        if not device.writable(number):
            return command + (">Error3" if number in device.definitions else ">Error2")
        device.values[number] = value
        return command + ">OK"
    match = re.fullmatch(r"(\d+)A(\d+)", command)
    if match:
        device = devices.get(match.group(1))
        if device is None:
            return command + ">Error9"
        if match.group(2) != "40":
            return command + ">Error2"
        device.reset()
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
