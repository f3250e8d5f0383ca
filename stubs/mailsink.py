#!/usr/bin/env python3
# Stand-in for the site's mail server: takes SMTP on 127.0.0.1 at the port given and writes each
# message it receives as an .eml file into the folder given (Mono's SmtpClient reads only the
# network settings of system.net/mailSettings, not a pickup folder).
import asyncore, os, smtpd, sys, uuid


class Sink(smtpd.SMTPServer):
    def process_message(self, peer, mailfrom, rcpttos, data, **kwargs):
        with open(os.path.join(sys.argv[2], str(uuid.uuid4()) + '.eml'), 'wb') as eml:
            eml.write(data)


Sink(('127.0.0.1', int(sys.argv[1])), None, decode_data=False)
asyncore.loop()
