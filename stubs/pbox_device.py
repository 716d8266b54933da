#!/usr/bin/env python3
"""Stand-in for the PBox device on a serial port.

It makes a pseudo-terminal pair, links its tty side as /dev/ttyUSB<n> (90 unless given) and
answers as the device does, with the strings of Norvetor.PBox.Resources (read from
src/Resources.cs): to each Device_header, the probe reply line, then a type packet naming PBox
and a speed packet with firmware 1.0.0, each ended by Package_end. Every command that it
receives, such as the Pulse command, it prints on a line of its own. With --silent it answers
nothing, as a port with no device.
Run as root: python3 stubs/pbox_device.py [n] [--silent]
"""
import ast, os, re, select, signal, sys, tty

HERE = os.path.dirname(os.path.abspath(__file__))
with open(os.path.join(HERE, '..', 'src', 'Resources.cs')) as f:
    R = {k: ast.literal_eval('"%s"' % v) for k, v in re.findall(r'const string (\w+) = "(.*)";', f.read())}


def sentence(body):
    """A sentence with its checksum: the XOR of every character between '$' and '*'."""
    checksum = 0
    for c in body[1:]:
        checksum ^= ord(c)
    return '%s*%02X%s' % (body, checksum, R['Package_end'])


def main():
    silent = '--silent' in sys.argv
    numbers = [a for a in sys.argv[1:] if a.isdigit()]
    link = '/dev/ttyUSB%s' % (numbers[0] if numbers else '90')
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    header = R['Device_header'].encode()
    end = R['Package_end'].encode()
    reply = (sentence('%s,%s,%s,38400' % (R['Device_header'], R['Protocol_Id'], R['Change_speed_Limit']))
             + sentence('%s,%s%sPBox' % (R['Device_header'], R['Change_type'], R['Package_start']))
             + sentence('%s,%s%s1.0.0' % (R['Device_header'], R['Change_speed'], R['Package_start']))).encode()
    signal.signal(signal.SIGTERM, lambda *args: sys.exit(0))
    print('PBox device stand-in on %s' % link, flush=True)
    buf = b''
    try:
        while True:
            select.select([master], [], [])
            buf += os.read(master, 4096)
            while True:
                if buf.startswith(header):
                    buf = buf[len(header):]
                    if not silent:
                        os.write(master, reply)
                elif end in buf:
                    line, buf = buf.split(end, 1)
                    print('received: %s' % line.decode(errors='replace'), flush=True)
                else:
                    break
    finally:
        os.remove(link)


if __name__ == '__main__':
    main()
