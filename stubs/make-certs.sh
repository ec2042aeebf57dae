#!/bin/bash
# Test certificates for the token service (CN=sts.example) and the to-do list service (CN=rp.example),
# self-signed and put in Mono's LocalMachine stores. A certificate already there is not added again.
set -e
cd "$(mktemp -d)"
stores=/usr/share/.mono/certs
for name in sts.example rp.example; do
    if [ -e "$stores/TrustedPeople/$name.cer" ]; then continue; fi
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=$name" -keyout key.pem -out cert.pem
    openssl pkcs12 -export -in cert.pem -inkey key.pem -out cert.pfx -passout pass:test \
        -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
    certmgr -add -c -m -p test My cert.pfx
    certmgr -importKey -c -m -p test My cert.pfx
    mkdir -p "$stores/TrustedPeople"
    openssl x509 -in cert.pem -outform der -out "$stores/TrustedPeople/$name.cer"
done
