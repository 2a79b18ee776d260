#!/usr/bin/env python3
"""Lists the texts a localization package lacks: those src and the prefabs ask ZLoc for by a literal
bundle and key (ZLoc calls, the dialogs' and locked panels' key arguments, keys put in a variable or
a constant, SVLocLabel, UILocBinder and TooltipShower fields), the name of each item of the game data
(tools/make_protodb.py), and for a locale other than en_US each text the English package holds.
Each line: bundle, key, where it is asked for. Then the prefabs' labels that hold a fixed text and
take none by key (no SVLocLabel or UILocBinder, and no code sets their text): "Label", the text, where.

  python3 tools/localization/missing_texts.py [locale]     (from the project root; en_US by default)
"""
import glob, json, os, re, sys

LIT = r'"((?:[^"\\]|\\.)*)"'
PKG = r'(?:"(\w+)"|ZString\.(Dialogs))'
# ZLoc.T / T2 / TK / Exists / instance.T with a literal bundle and key
DIRECT = re.compile(r'ZLoc\.(?:instance\.)?(T2|TK|T|Exists)\s*\(\s*' + PKG + r'\s*,\s*' + LIT + r'\s*(\)|,)')
# helpers that take keys of the Dialogs bundle
HELPERS = re.compile(r'(SpawnGenericLockedDialog|OpenLocalized(?:WithRedButton)?|FTUENotifDialog\.Show(?:Custom)?Dialog|\.SetText|\.SetLocKeys)\(([^;]*?)\)\s*;', re.S)
# a literal key put in a variable that a ZLoc call or a label's LocKey takes
ASSIGNED = re.compile(r'\b(?:\w*(?:[Ll]oc_?[Kk]ey|KeyBtn|hintKey|bodyKey|okKey|languageKey|ToasterText|ButtonKey|expressionText)|description|text)\s*=\s*([^;=]+);')
CONSTS = re.compile(r'const\s+string\s+(\w+)\s*=\s*' + LIT)

def drop_dicts(args):
    """args without a new Dictionary's initializer (its literals are the placeholders' names)"""
    i = args.find('new Dictionary')
    while i >= 0:
        j = args.find('{', i)
        depth, k = 0, j
        while j >= 0 and k < len(args):
            depth += {'{': 1, '}': -1}.get(args[k], 0)
            if depth == 0:
                break
            k += 1
        args = args[:i] + args[k + 1:] if j >= 0 else args[:i]
        i = args.find('new Dictionary')
    return args

def scan_src(root):
    keys = {}          # (bundle, key) -> [where, ...]
    def add(b, k, where):
        if k and re.match(r'^[\w\-.]+$', k):
            keys.setdefault((b, k), []).append(where)
    for path in glob.glob(os.path.join(root, 'src', '**', '*.cs'), recursive=True):
        text = open(path, encoding='utf-8', errors='replace').read()
        rel = os.path.relpath(path, root)
        consts = dict(CONSTS.findall(text))
        for m in DIRECT.finditer(text):
            add(m.group(2) or m.group(3), m.group(4), '%s:%d' % (rel, text.count('\n', 0, m.start()) + 1))
        # a constant's key in a ZLoc call
        for m in re.finditer(r'ZLoc\.(?:instance\.)?(?:T2|TK|T|Exists)\(\s*' + PKG + r'\s*,\s*(\w+)\s*[,)]', text):
            if m.group(3) in consts:
                add(m.group(1) or m.group(2), consts[m.group(3)], '%s:%d' % (rel, text.count('\n', 0, m.start()) + 1))
        for m in re.finditer(r'ZLoc\.(?:instance\.)?(?:T2|TK|T|Exists)\(\s*' + PKG + r'\s*,\s*\(?[^;,?"]*\?\s*' + LIT + r'\s*:\s*' + LIT, text):
            for k in m.group(3, 4):
                add(m.group(1) or m.group(2), k, '%s:%d' % (rel, text.count('\n', 0, m.start()) + 1))
        for m in ASSIGNED.finditer(text):
            if 'ZLoc' in m.group(1) or 'seen_' in m.group(1):
                continue
            for k in re.findall(LIT + r'(?!\s*\+)', m.group(1)):
                if not re.search(r'\+\s*' + re.escape('"%s"' % k), m.group(1)) and '_' in k:
                    add('Dialogs', k, '%s:%d' % (rel, text.count('\n', 0, m.start()) + 1))
        for m in HELPERS.finditer(text):
            args = m.group(2)
            line = '%s:%d' % (rel, text.count('\n', 0, m.start()) + 1)
            if m.group(1) == 'SpawnGenericLockedDialog':
                args = ','.join(args.split(',')[1:4])   # the title, description and unlock keys
            lits = re.findall(LIT + r'(?!\s*\+)', drop_dicts(args))
            if m.group(1).startswith(('FTUE', '.SetText')):
                b = re.match(r'^\s*' + LIT + r'\s*,\s*' + LIT + r'(?!\s*\+)', args)
                if b:
                    add(b.group(1), b.group(2), line)
                continue
            for k in lits:
                add('Dialogs', k, line)
    return keys

def load_prefab(path):
    """a prefab's JSON without the comments and trailing commas the prefab format allows"""
    text = open(path, encoding='utf-8').read()
    return json.loads(re.sub(r'("(?:[^"\\]|\\.)*")|//[^\n]*|/\*.*?\*/|,(?=\s*[}\]])', lambda m: m.group(1) or '', text, flags=re.S))

# the components that give a label its text by key
LOC_TYPES = ('SVLocLabel', 'SVLocLabelWithReplacements', 'UILocBinder', 'UITooltipBinder')

def scan_prefabs(root):
    keys, fixed = {}, []
    code = '\n'.join(open(p, encoding='utf-8', errors='replace').read() for p in glob.glob(os.path.join(root, 'src', '**', '*.cs'), recursive=True))
    for path in sorted(glob.glob(os.path.join(root, 'Resources', '**', '*.prefab'), recursive=True)):
        rel = os.path.relpath(path, root)
        labels, refs = [], {}    # labels: (object path, fixed text); refs: object path -> field names
        def walk(node, at):
            if isinstance(node, dict):
                if isinstance(node.get('components'), list):
                    types = [c.get('type') for c in node['components'] if isinstance(c, dict)]
                    for c in node['components']:
                        text = isinstance(c, dict) and c.get('type') == 'UILabel' and (c.get('fields') or {}).get('text')
                        if text and re.search(r'[^\W\d_]', text) and not set(types) & set(LOC_TYPES):
                            labels.append((at, text))
                t, f = node.get('type'), node.get('fields')
                if isinstance(f, dict):
                    if t == 'SVLocLabel' and f.get('LocKey'):
                        keys.setdefault((f.get('LocPackage', 'Dialogs'), f['LocKey']), []).append(rel)
                    if t == 'UILocBinder' and f.get('locKey'):
                        keys.setdefault((f.get('locPackage'), f['locKey']), []).append(rel)
                    if t == 'TooltipShower' and f.get('Key'):
                        keys.setdefault((f.get('Package', 'Dialogs'), f['Key']), []).append(rel)
                    for name, v in f.items():
                        for r in (v if isinstance(v, list) else [v]):
                            if isinstance(r, dict) and isinstance(r.get('ref'), str):
                                refs.setdefault(r['ref'], []).append(name)
                for k, v in node.items():
                    if k == 'children':
                        for child in v:
                            walk(child, (at + '/' if at else '') + child.get('name', ''))
                    else:
                        walk(v, at)
            elif isinstance(node, list):
                for v in node:
                    walk(v, at)
        try:
            walk(load_prefab(path), '')
        except ValueError:
            pass
        for at, text in labels:
            # a label a component's field names and the code sets (field.text = ...) is not fixed
            if not any(re.search(r'\b%s(\[[^\]]*\])?\.text\s*=' % re.escape(n), code) for n in refs.get(at, [])):
                fixed.append((text, '%s %s' % (rel, at or '(root)')))
    return keys, fixed

# the kinds (ProtoData field numbers) of the game data's items: inventory items, crops, buildings,
# market items, foragers, habitats, critters
ITEM_KINDS = (110, 133, 218, 1001, 255, 268, 269)

def item_ids(root):
    import importlib.util
    spec = importlib.util.spec_from_file_location('protodb', os.path.join(root, 'tools', 'make_protodb.py'))
    db = importlib.util.module_from_spec(spec)
    spec.loader.exec_module(db)
    for entry_id, data in db.ENTRIES:
        n, shift, i = 0, 0, 0
        while True:
            n |= (data[i] & 0x7F) << shift
            shift += 7
            i += 1
            if data[i - 1] < 0x80:
                break
        if n >> 3 in ITEM_KINDS:
            yield entry_id

def main():
    root = os.getcwd()
    locale = sys.argv[1] if len(sys.argv) > 1 else 'en_US'
    package = json.load(open(os.path.join(root, 'tools', 'localization', locale + '.json'), encoding='utf-8'))
    have = {(b, k) for b, v in package['bundles'].items() for k in v.get('strings', {})}
    wanted = scan_src(root)
    for k in item_ids(root):
        wanted.setdefault(('Item', k + '_name'), []).append('tools/make_protodb.py')
    prefab_keys, fixed = scan_prefabs(root)
    for k, v in prefab_keys.items():
        wanted.setdefault(k, []).extend(v)
    if locale != 'en_US':
        english = json.load(open(os.path.join(root, 'tools', 'localization', 'en_US.json'), encoding='utf-8'))
        for b, v in english['bundles'].items():
            for k in v.get('strings', {}):
                wanted.setdefault((b, k), []).append('en_US.json')
    for (b, k), where in sorted(wanted.items()):
        if (b, k) not in have:
            print('%s\t%s\t%s' % (b, k, ' '.join(sorted(set(where))[:3])))
    for text, where in fixed:
        print('Label\t%s\t%s' % (json.dumps(text, ensure_ascii=False), where))

if __name__ == '__main__':
    main()
