#!/usr/bin/env python3
"""Builds the localization packages that ZLocManager loads at start.

Each <locale>.json here (a string package: {"locale": ..., "bundles": {name: {"strings": {...},
"variations": {...}}}}) is zlib-compressed into Resources/Localization/<locale>.bytes, the
TextAsset that ZLocManager reads as "Localization/<locale>".

  python3 tools/localization/make_localization.py
"""
import glob, json, os, zlib

HERE = os.path.dirname(os.path.abspath(__file__))
OUT = os.path.join(HERE, '..', '..', 'Resources', 'Localization')

def main():
    os.makedirs(OUT, exist_ok=True)
    for source in sorted(glob.glob(os.path.join(HERE, '*.json'))):
        locale = os.path.splitext(os.path.basename(source))[0]
        with open(source, encoding='utf-8') as f:
            package = json.load(f)
        text = json.dumps(package, ensure_ascii=False, separators=(',', ':'), sort_keys=True)
        with open(os.path.join(OUT, locale + '.bytes'), 'wb') as f:
            f.write(zlib.compress(text.encode('utf-8'), 9))
        print(locale, sum(len(b.get('strings', {})) for b in package['bundles'].values()), 'strings')

if __name__ == '__main__':
    main()
