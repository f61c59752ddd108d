/* Stand-in for the native RalmetecLib that 003_UnityRalmetecLogin calls through DllImport
   (getRalmetecUuid). Built into libRalmetecLib.so by build.sh. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* The device id: an FNV-1a hash of the machine id and the user, written as 32 hex digits. */
long getRalmetecUuid(char *uuid)
{
	char src[256] = "";
	FILE *f = fopen("/etc/machine-id", "r");
	unsigned long long h1 = 1469598103934665603ULL, h2 = 1099511628211ULL;
	const char *user = getenv("USER");
	size_t i, n;
	if (uuid == NULL)
		return -1;
	if (f != NULL) {
		if (fgets(src, 200, f) == NULL)
			src[0] = 0;
		fclose(f);
	}
	if (src[0] == 0 && gethostname(src, 200) != 0)
		return -2;
	strncat(src, user ? user : "", sizeof(src) - strlen(src) - 1);
	n = strlen(src);
	for (i = 0; i < n; i++) {
		h1 = (h1 ^ (unsigned char)src[i]) * 1099511628211ULL;
		h2 = (h2 ^ (unsigned char)src[n - 1 - i]) * 1469598103934665603ULL;
	}
	sprintf(uuid, "%016llx%016llx", h1, h2);
	return 0;
}
