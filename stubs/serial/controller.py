#!/usr/bin/env python3
"""Stand-in for the robot controller (a device, not to be had here).

Opens a pseudo-terminal and links it as \\\\.\\COMn in a folder (the program's working directory,
where the device-tree stand-in finds it), then answers protocol 2.0 packets for ID 200 from a
register memory: PING with the model number and firmware, READ with the bytes asked for, WRITE by
storing them. Each read and write is logged, one line each; stray bytes are skipped.

    controller.py --dir DIR [--name COM7] [--log FILE] [--model 380] [--set ADDRESS=VALUE:LENGTH ...]
"""
import argparse, os, select, signal, sys, time, tty

ID = 200
HEADER = b'\xff\xff\xfd\x00'
PING, READ, WRITE, STATUS = 1, 2, 3, 0x55


def crc16(data):
    crc = 0
    for byte in data:
        crc ^= byte << 8
        for _ in range(8):
            crc = ((crc << 1) ^ 0x8005) if crc & 0x8000 else crc << 1
            crc &= 0xFFFF
    return crc


def stuff(body):
    out = bytearray()
    for i, b in enumerate(body):
        out.append(b)
        if i >= 2 and body[i - 2:i + 1] == b'\xff\xff\xfd':
            out.append(0xFD)
    return bytes(out)


def unstuff(body):
    out = bytearray()
    i = 0
    while i < len(body):
        out.append(body[i])
        if len(out) >= 3 and out[-3:] == b'\xff\xff\xfd' and i + 1 < len(body) and body[i + 1] == 0xFD:
            i += 1
        i += 1
    return bytes(out)


def status_packet(params, error=0):
    body = stuff(bytes([STATUS, error]) + params)
    length = len(body) + 2
    packet = HEADER + bytes([ID, length & 0xFF, length >> 8]) + body
    crc = crc16(packet)
    return packet + bytes([crc & 0xFF, crc >> 8])


class Controller:
    def __init__(self, model, firmware, log):
        self.memory = bytearray(1024)
        self.model, self.firmware, self.log = model, firmware, log
        self.memory[0:2] = model.to_bytes(2, 'little')
        self.memory[6] = firmware
        self.buffer = bytearray()

    def note(self, text):
        self.log.write(text + '\n')
        self.log.flush()

    def feed(self, data):
        """Takes received bytes; returns the status packets to send back."""
        self.buffer += data
        replies = []
        while True:
            start = self.buffer.find(HEADER)
            if start < 0:
                del self.buffer[:max(0, len(self.buffer) - 3)]
                return replies
            del self.buffer[:start]
            if len(self.buffer) < 7:
                return replies
            length = self.buffer[5] | (self.buffer[6] << 8)
            if len(self.buffer) < 7 + length:
                return replies
            packet = bytes(self.buffer[:7 + length])
            del self.buffer[:7 + length]
            crc = packet[-2] | (packet[-1] << 8)
            if length < 3 or crc != crc16(packet[:-2]):
                self.note('corrupt packet ' + packet.hex())
                continue
            if packet[4] != ID:
                continue
            body = unstuff(packet[7:-2])
            reply = self.execute(body[0], body[1:])
            if reply is not None:
                replies.append(reply)

    def execute(self, instruction, params):
        if instruction == PING:
            self.note('ping')
            return status_packet(self.model.to_bytes(2, 'little') + bytes([self.firmware]))
        if instruction == READ and len(params) >= 4:
            address = params[0] | (params[1] << 8)
            length = params[2] | (params[3] << 8)
            self.note('read address=%d length=%d' % (address, length))
            return status_packet(bytes(self.memory[address:address + length]))
        if instruction == WRITE and len(params) >= 3:
            address = params[0] | (params[1] << 8)
            data = params[2:]
            self.memory[address:address + len(data)] = data
            self.note('write address=%d length=%d value=%d' % (address, len(data), int.from_bytes(data, 'little')))
            return status_packet(b'')
        self.note('instruction %d' % instruction)
        return status_packet(b'', error=2)


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument('--dir', default='.')
    parser.add_argument('--name', default='COM7')
    parser.add_argument('--log')
    parser.add_argument('--model', type=int, default=380)
    parser.add_argument('--firmware', type=int, default=1)
    parser.add_argument('--set', action='append', default=[], help='ADDRESS=VALUE:LENGTH')
    args = parser.parse_args()

    log = open(args.log, 'a') if args.log else sys.stdout
    controller = Controller(args.model, args.firmware, log)
    for item in args.set:
        address, rest = item.split('=')
        value, _, length = rest.partition(':')
        length = int(length or 1)
        controller.memory[int(address):int(address) + length] = int(value).to_bytes(length, 'little')

    master, slave = os.openpty()
    tty.setraw(slave)
    link = os.path.join(args.dir, '\\\\.\\' + args.name)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    controller.note('listening on %s as %s' % (os.ttyname(slave), args.name))
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    try:
        while True:
            ready, _, _ = select.select([master], [], [], 1.0)
            if not ready:
                continue
            try:
                data = os.read(master, 4096)
            except OSError:
                time.sleep(0.05)
                continue
            for reply in controller.feed(data):
                os.write(master, reply)
    except KeyboardInterrupt:
        pass
    finally:
        if os.path.lexists(link):
            os.remove(link)


if __name__ == '__main__':
    main()
