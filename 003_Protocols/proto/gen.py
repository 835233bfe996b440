#!/usr/bin/env python3
"""Generates 003_Protocols/src/*.g.cs from the .proto files beside this script.

protoc --csharp_out is run on every .proto here, then its output is brought to the style of
src/Common.cs and bound to the classes that are kept by hand:
  * properties, field-number constants and backing fields are named exactly as the proto fields
    (vehicle_id, vehicle_idFieldNumber, vehicle_id_) instead of protoc's PascalCase, and the
    reflection's property-name lists say the same;
  * enum members are named as in the .proto, less a leading "<EnumName>_" (the new .proto files
    prefix their values so that names stay unique in the package; protoc would also reshape the
    rest, e.g. ERROR_OK -> ErrorOk); the "// C# aliases:" and "// C# only:" comments of a .proto
    whose descriptor is fixed (ProtoShare.proto) add further C# names;
  * types that already stand in the kept files (ProtoShareReflection.cs, Common.cs,
    ProtoPreGame.cs) are dropped from the output;
  * for size, protoc's GeneratedCode attributes and its GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    fallback code are left out.

Usage: python3 gen.py [path/to/protoc]   (default: $PROTOC, then the Google.Protobuf.Tools 3.36.2
package in the NuGet cache). Output file names end in .g.cs (ProtoPreGame.cs is a kept file).
"""
import glob
import os
import platform
import re
import subprocess
import sys
import tempfile

HERE = os.path.dirname(os.path.abspath(__file__))
SRC = os.path.normpath(os.path.join(HERE, '..', 'src'))
KEPT = ['ProtoShareReflection.cs', 'Common.cs', 'ProtoPreGame.cs']


def find_protoc():
    if len(sys.argv) > 1:
        return sys.argv[1]
    if os.environ.get('PROTOC'):
        return os.environ['PROTOC']
    rid = {'x86_64': 'linux_x64', 'aarch64': 'linux_aarch64', 'arm64': 'linux_aarch64'}[platform.machine()]
    return os.path.expanduser(f'~/.nuget/packages/google.protobuf.tools/3.36.2/tools/{rid}/protoc')


def kept_types():
    names = set()
    for f in KEPT:
        names |= set(re.findall(r'\b(?:class|enum)\s+(\w+)', open(os.path.join(SRC, f), encoding='utf-8').read()))
    return names


def split_items(lines):
    """Yields (start, end, kind, name) of each top-level type in the namespace (2-space indent)."""
    i = 0
    while i < len(lines):
        m = re.match(r'  public (?:sealed partial class|static partial class|enum) (\w+)', lines[i])
        if m:
            start = i
            while start > 0 and re.match(r'  (///|\[)', lines[start - 1]):
                start -= 1
            end = i
            while lines[end] != '  }':
                end += 1
            kind = 'enum' if ' enum ' in lines[i] else 'class'
            yield start, end, kind, m.group(1)
            i = end
        i += 1


def proto_aliases(proto_text):
    """Reads the "// C# aliases:" / "// C# only:" comments: {enum: ([(value_name, [aliases])], [(name, number)])}."""
    out, cur = {}, None
    for line in proto_text.splitlines():
        m = re.match(r'\s*enum (\w+)\s*\{', line)
        if m:
            cur = m.group(1)
            out[cur] = ([], [])
            continue
        if cur is None:
            continue
        if re.match(r'\s*\}', line):
            cur = None
            continue
        m = re.match(r'\s*(\w+)\s*=\s*-?\d+;\s*// C# aliases:(.*)$', line)
        if m:
            out[cur][0].append((m.group(1), m.group(2).split()))
        m = re.match(r'\s*// C# only:(.*)$', line)
        if m:
            out[cur][1].extend([(n, int(v)) for n, v in re.findall(r'(\w+)\s*=\s*(-?\d+);', m.group(1))])
    return out


def csharp_name(enum, original):
    prefix = enum + '_'
    if original.startswith(prefix) and len(original) > len(prefix) and not original[len(prefix)].isdigit():
        return original[len(prefix):]
    return original


def descriptor_base64(text):
    m = re.search(r'FromBase64String\(\s*string\.Concat\((.*?)\)\);', text, re.S)
    return ''.join(re.findall(r'"([^"]*)"', m.group(1)))


def check_descriptor(proto, generated, kept):
    """A kept reflection class must hold exactly the descriptor that the .proto compiles to."""
    name = os.path.splitext(proto)[0] + 'Reflection'
    if name not in kept:
        return
    for f in KEPT:
        text = open(os.path.join(SRC, f), encoding='utf-8').read()
        if re.search(r'\bclass %s\b' % name, text):
            if descriptor_base64(text) != descriptor_base64(generated):
                sys.exit('%s no longer compiles to the descriptor in src/%s' % (proto, f))
            print('%s: descriptor identical to the one in src/%s' % (proto, f))


def main():
    protoc = find_protoc()
    if not os.access(protoc, os.X_OK):
        os.chmod(protoc, 0o755)
    protos = sorted(os.path.basename(p) for p in glob.glob(os.path.join(HERE, '*.proto')))
    tmp = tempfile.mkdtemp()
    subprocess.check_call([protoc, '-I' + HERE, '--csharp_out=' + tmp, '--csharp_opt=file_extension=.g.cs'] + protos)
    kept = kept_types()
    files = {}
    enum_map = {}      # (enum, protoc member name) -> C# name
    class_map = {}     # class -> {Pascal: proto name}
    for proto in protos:
        out = os.path.join(tmp, os.path.splitext(proto)[0] + '.g.cs')
        lines = open(out, encoding='utf-8').read().split('\n')
        aliases = proto_aliases(open(os.path.join(HERE, proto), encoding='utf-8').read())
        drop = []
        for start, end, kind, name in split_items(lines):
            if name in kept:
                drop.append((start, end))
            if kind == 'enum' and name not in kept:
                named = {}
                for k in range(start, end):
                    m = re.match(r'(\s*)\[pbr::OriginalName\("(\w+)"(.*?)\)\] (\w+) = (-?\d+),$', lines[k])
                    if m:
                        new = csharp_name(name, m.group(2))
                        enum_map[(name, m.group(4))] = new
                        named[m.group(2)] = m.group(5)
                        lines[k] = f'{m.group(1)}[pbr::OriginalName("{m.group(2)}"{m.group(3)})] {new} = {m.group(5)},'
                extra = []
                value_aliases, only = aliases.get(name, ([], []))
                for value_name, names in value_aliases:
                    for a in names:
                        extra.append(f'    [pbr::OriginalName("{value_name}", PreferredAlias = false)] {a} = {named[value_name]},')
                first = {}
                for n, v in only:
                    if v in first:
                        extra.append(f'    [pbr::OriginalName("{first[v]}", PreferredAlias = false)] {n} = {v},')
                    else:
                        first[v] = n
                        extra.append(f'    [pbr::OriginalName("{n}")] {n} = {v},')
                if extra:
                    lines[end] = '\n'.join(['    // C# names that the game code uses besides the descriptor\'s (see the .proto).'] + extra + ['  }'])
            elif kind == 'class':
                fields = {}
                for k in range(start, end):
                    m = re.match(r'\s*/// <summary>Field number for the "(\w+)" field.</summary>', lines[k])
                    if not m:
                        continue
                    pascal = re.match(r'\s*public const int (\w+)FieldNumber', lines[k + 1]).group(1)
                    j = k + 2
                    while not re.match(r'\s*private (?!static)', lines[j]):
                        j += 1
                    backing = re.search(r'\s(\w+_)(?:\s*=|;)', lines[j]).group(1)
                    fields[m.group(1)] = (pascal, backing)
                class_map[name] = {p: n for n, (p, b) in fields.items()}
                if name in kept:
                    continue
                body = '\n'.join(lines[start:end + 1])
                masked = []
                body = re.sub(r'global::[\w.]+', lambda mm: masked.append(mm.group(0)) or f'\x00{len(masked) - 1}\x00', body)
                for n, (p, b) in fields.items():
                    body = re.sub(r'\b%sFieldNumber\b' % p, n + 'FieldNumber', body)
                    body = re.sub(r'\b%s\b' % p, n, body)
                    body = re.sub(r'\b%s\b' % b, n + '_', body)
                body = re.sub('\x00(\\d+)\x00', lambda mm: masked[int(mm.group(1))], body)
                lines[start:end + 1] = body.split('\n') + [''] * (end - start + 1 - len(body.split('\n')))
        check_descriptor(proto, '\n'.join(lines), kept)
        for start, end in reversed(drop):
            del lines[start:end + 1]
            if start < len(lines) and lines[start] == '':
                del lines[start]
        files[proto] = '\n'.join(lines)
    for proto, text in files.items():
        def fix_enum(m):
            return f'{m.group(1)}.{m.group(2)}.{enum_map.get((m.group(2), m.group(3)), m.group(3))}'
        text = re.sub(r'(global::[\w.]*?)\.(\w+)\.(\w+)\b', fix_enum, text)

        def fix_names(m):
            cmap = class_map.get(m.group(2).split('.')[-1], {})
            names = re.sub(r'"(\w+)"', lambda q: '"%s"' % cmap.get(q.group(1), q.group(1)), m.group(3))
            return m.group(1) + names + m.group(4)
        text = re.sub(r'(GeneratedClrTypeInfo\(typeof\((global::[\w.]+)\), [\w.:]+, new\[\]\{ )([^}]*)( \})', fix_names, text)
        # Size: drop protoc's GeneratedCode attributes and the code kept for builds that define
        # GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE (nothing here does).
        text = re.sub(r'\n[ \t]*\[global::System\.CodeDom\.Compiler\.GeneratedCode\("protoc", null\)\]', '', text)
        text = re.sub(r'\n[ \t]*#else\n.*?(?=\n[ \t]*#endif)', '', text, flags=re.S)
        text = text.replace('// </auto-generated>', '//     Post-processed by 003_Protocols/proto/gen.py.\n// </auto-generated>', 1)
        target = os.path.join(SRC, os.path.splitext(proto)[0] + '.g.cs')
        with open(target, 'w', encoding='utf-8', newline='\n') as f:
            f.write(text)
        print('wrote', os.path.relpath(target, os.path.join(HERE, '..', '..')))


if __name__ == '__main__':
    main()
