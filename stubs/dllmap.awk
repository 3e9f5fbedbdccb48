# Makes Mono's dllmap config from the DllImport lines of src/LlCore.cs: every DLL maps to the
# stand-in library (lib), and each decorated entry name to its plain C name
# (_LlJobOpen@4 -> LlJobOpen, _LlDefineFieldA@12 -> LlDefineFieldA).
match($0, /DllImport\("[^"]*"/) {
	dll = substr($0, RSTART + 11, RLENGTH - 12)
	if (!(dll in entries)) { entries[dll] = ""; order[++n] = dll }
	if (match($0, /EntryPoint="[^"]*"/)) {
		name = substr($0, RSTART + 12, RLENGTH - 13)
		plain = name
		sub(/^_/, "", plain)
		sub(/@[0-9]+$/, "", plain)
		if (plain != name)
			entries[dll] = entries[dll] "\t\t<dllentry dll=\"" lib "\" name=\"" name "\" target=\"" plain "\"/>\n"
	}
}
END {
	print "<configuration>"
	for (i = 1; i <= n; i++) {
		printf "\t<dllmap dll=\"%s\" target=\"%s\"/>\n", order[i], lib
		if (entries[order[i]] != "")
			printf "\t<dllmap dll=\"%s\">\n%s\t</dllmap>\n", order[i], entries[order[i]]
	}
	print "</configuration>"
}
