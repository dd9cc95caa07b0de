#!/usr/bin/env python3
# Stand-in for the RAPID server's OpenVPN endpoint: a listener on 127.0.0.1 at the OpenVPN port
# (1194 unless given) that accepts the wizard's connection and keeps it until either side closes.
import socket
import sys
import threading

port = int(sys.argv[1]) if len(sys.argv) > 1 else 1194


def serve(connection, address):
    with connection:
        while connection.recv(4096):
            pass
    print("client %s:%d disconnected" % address, flush=True)


with socket.create_server(("127.0.0.1", port)) as server:
    print("VPN server stand-in listening on 127.0.0.1:%d" % port, flush=True)
    while True:
        connection, address = server.accept()
        print("client %s:%d connected" % address, flush=True)
        threading.Thread(target=serve, args=(connection, address), daemon=True).start()
