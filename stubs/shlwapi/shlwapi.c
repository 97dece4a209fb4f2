/*
 * Stand-in for Windows' shlwapi.dll under Mono: only PathCompactPathEx, which
 * Helper.TruncatePath calls through [DllImport("shlwapi.dll")]. Built by
 * src/RalneLio.csproj with gcc as libshlwapi.so, the name Mono looks for.
 *
 * Strings come marshalled as char* (UTF-8 under Mono); cchMax counts bytes as
 * the ANSI function does, and cuts never split a UTF-8 character.
 */
#include <string.h>

/* largest length <= n that ends on a character boundary of s */
static size_t boundary(const char *s, size_t n)
{
	while (n > 0 && ((unsigned char)s[n] & 0xC0) == 0x80)
		n--;
	return n;
}

/* Writes path into out, shortened with "..." to at most cchMax-1 bytes:
 * "/home/.../file.ttest" keeps the file name and cuts the directory part;
 * a file name that is itself too long is cut as "file_na...". */
int PathCompactPathEx(char *out, const char *path, unsigned int cchMax, unsigned int flags)
{
	size_t len, max, file, keep;
	const char *slash;

	(void)flags;
	if (out == NULL || path == NULL)
		return 0;
	out[0] = '\0';
	if (cchMax < 2)
		return 1;
	len = strlen(path);
	max = cchMax - 1;
	if (len <= max) {
		memcpy(out, path, len + 1);
		return 1;
	}
	slash = strrchr(path, '/');
	if (strrchr(path, '\\') > slash)
		slash = strrchr(path, '\\');
	file = slash ? len - (size_t)(slash - path) : 0; /* separator and file name */
	if (slash && file + 3 <= max) {
		keep = boundary(path, max - 3 - file);
		memcpy(out, path, keep);
		memcpy(out + keep, "...", 3);
		memcpy(out + keep + 3, slash, file + 1);
		return 1;
	}
	if (max <= 3) {
		memset(out, '.', max);
		out[max] = '\0';
		return 1;
	}
	path = slash ? slash + 1 : path;
	keep = boundary(path, max - 3);
	memcpy(out, path, keep);
	strcpy(out + keep, "...");
	return 1;
}
