#!/usr/bin/env python3
"""Stand-in for the PBox update site (https://localhost/Update/version.txt).

At its start it builds, under <site>/Update: the program package (a zip of the built program,
PBox.zip, which holds PBox.exe), the firmware package (a zip holding a small Intel HEX file), a
changelog for each and version.txt with their versions, addresses and MD5s; it makes a self-signed
certificate for localhost in <certificate folder> unless one is there, prints 'ready' and serves
<site> over HTTPS on localhost port 443. The scripts that start it add the certificate to the
machine's trust store.
Run as root: python3 stubs/update_site.py <folder of the built program> <site folder> <certificate folder>
"""
import hashlib, http.server, os, ssl, subprocess, sys, zipfile

PROGRAM_VERSION = '1.1.0'
FIRMWARE_VERSION = '1.1.0'
FIRMWARE_HEX = 'PBoxFirmware.UPDATER_NAME_NEW_PART'
FIRMWARE_PACKAGE = 'PBoxFirmware.UPDATER_NAME_OLD_PART'


def hex_record(address, kind, data):
    record = bytes([len(data), address >> 8, address & 0xFF, kind]) + data
    return ':%s%02X\n' % (record.hex().upper(), -sum(record) & 0xFF)


def md5(path):
    with open(path, 'rb') as f:
        return hashlib.md5(f.read()).hexdigest()


def build(program, site):
    update = os.path.join(site, 'Update')
    os.makedirs(update, exist_ok=True)
    with zipfile.ZipFile(os.path.join(update, 'PBox.zip'), 'w') as z:
        for name in sorted(os.listdir(program)):
            if name.endswith(('.exe', '.dll', '.config')):
                z.write(os.path.join(program, name), name)
    firmware = bytes(range(48))
    hexfile = ''.join(hex_record(a, 0, firmware[a:a + 16]) for a in range(0, len(firmware), 16)) + hex_record(0, 1, b'')
    with zipfile.ZipFile(os.path.join(update, FIRMWARE_PACKAGE), 'w') as z:
        z.writestr(FIRMWARE_HEX, hexfile)
    with open(os.path.join(update, 'PBoxChangelog.txt'), 'w') as f:
        f.write('PBox %s\n- Program update served by the update-site stand-in.\n' % PROGRAM_VERSION)
    with open(os.path.join(update, 'PBoxFirmwareChangelog.txt'), 'w') as f:
        f.write('PBox firmware %s\n- Firmware update served by the update-site stand-in.\n' % FIRMWARE_VERSION)
    url = 'https://localhost/Update/'
    lines = [
        'APP_VERSION_KEY=' + PROGRAM_VERSION,
        'APP_DOWNLOAD_KEY=' + url + 'PBox.zip',
        'APP_MD5_KEY=' + md5(os.path.join(update, 'PBox.zip')),
        'APP_CHANGELOG_KEY=' + url + 'PBoxChangelog.txt',
        'FIRMWARE_VERSION_KEY=' + FIRMWARE_VERSION,
        'FIRMWARE_DOWNLOAD_KEY=' + url + FIRMWARE_PACKAGE,
        'FIRMWARE_MD5_KEY=' + md5(os.path.join(update, FIRMWARE_PACKAGE)),
        'FIRMWARE_CHANGELOG_KEY=' + url + 'PBoxFirmwareChangelog.txt',
    ]
    with open(os.path.join(update, 'version.txt'), 'w', newline='\n') as f:
        f.write('\n'.join(lines) + '\n')


def main():
    program, site, certificates = sys.argv[1:4]
    build(program, site)
    cert, key = os.path.join(certificates, 'localhost.crt'), os.path.join(certificates, 'localhost.key')
    if not os.path.exists(cert):
        os.makedirs(certificates, exist_ok=True)
        subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-days', '3650',
                        '-subj', '/CN=localhost', '-addext', 'subjectAltName=DNS:localhost',
                        '-keyout', key, '-out', cert], check=True, capture_output=True)
    handler = lambda *args: http.server.SimpleHTTPRequestHandler(*args, directory=site)
    server = http.server.ThreadingHTTPServer(('127.0.0.1', 443), handler)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print('ready', flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
