#!/usr/bin/env python3
"""A stand-in for the Search ad service, which is not rebuilt here.

It answers the two SOAP 1.1 calls that StockControl.StockProvider.Search makes, from the ads in ads.json:
GetAdsFromApp returns the ads whose title holds the keyword and whose location and category match, each
only where it is not empty; AdClicked prints one line with its four values. Another password gets a fault.

Usage: python3 stubs/search_service.py PORT PASSWORD   (listens on 127.0.0.1)
"""
import collections, json, os, sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from xml.etree import ElementTree
from xml.sax.saxutils import escape

NS = "{http://tempuri.org/}"
FIELDS = ("Image", "Title", "Link", "Price", "StickFlag", "Location", "Category")
ADS = json.load(open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "ads.json")))
PASSWORD = sys.argv[2]


def envelope(body):
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
            '<soap:Body>%s</soap:Body></soap:Envelope>' % body).encode("utf-8")


def ad_xml(ad):
    values = [(f, "true" if ad[f] is True else "false" if ad[f] is False else ad[f]) for f in FIELDS if f in ad]
    return "<Ad>%s</Ad>" % "".join("<%s>%s</%s>" % (f, escape(v), f) for f, v in values)


def get_ads_from_app(args):
    ads = [ad for ad in ADS
           if args["keyword"] in ad["Title"]
           and args["location"] in ("", ad["Location"])
           and args["category"] in ("", ad["Category"])]
    return "<GetAdsFromAppResult>%s</GetAdsFromAppResult>" % "".join(ad_xml(ad) for ad in ads)


def ad_clicked(args):
    print("AdClicked password=%(password)s machineID=%(machineID)s url=%(url)s appID=%(appID)s" % args, flush=True)
    return ""


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = ElementTree.fromstring(self.rfile.read(int(self.headers["Content-Length"])))
        call = body.find("{http://schemas.xmlsoap.org/soap/envelope/}Body")[0]
        name = call.tag[len(NS):]
        args = collections.defaultdict(str, ((child.tag[len(NS):], child.text or "") for child in call))
        if args["password"] != PASSWORD:
            status, answer = 500, ("<soap:Fault><faultcode>soap:Client</faultcode>"
                                   "<faultstring>Wrong password</faultstring></soap:Fault>")
        else:
            result = {"GetAdsFromApp": get_ads_from_app, "AdClicked": ad_clicked}[name](args)
            status, answer = 200, '<%sResponse xmlns="http://tempuri.org/">%s</%sResponse>' % (name, result, name)
        data = envelope(answer)
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
