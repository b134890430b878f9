/* Stand-in for the native packet-protection library MProtect that MPNetwork.cs loads with
   DllImport("MProtect"). No cipher: each frame gets an outer header FF FF | u16 N | frame | padding,
   N = max(frame length, 15), so that the client's rule "length >= 15" holds for short frames.
   The server stand-in (stubs/GameServer) uses the same library. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

int MP_NetworkGetRecvLength(const uint8_t *h)
{
	if (h[0] != 0xFF || h[1] != 0xFF) return 0;
	return h[2] | (h[3] << 8);
}

int MP_NetworkDecrypt(const uint8_t *w, uint8_t **out, uint32_t *outSize)
{
	int n = MP_NetworkGetRecvLength(w);
	const uint8_t *f = w + 4;
	int l;
	if (n < 6) return -2;
	l = f[2] | (f[3] << 8);
	if (l < 6 || l > n) return -3;
	*out = malloc(l);
	memcpy(*out, f, l);
	*outSize = l;
	return 0;
}

int MP_NetworkEncrypt(const uint8_t *p, uint32_t n, uint8_t **out, uint32_t *outSize)
{
	uint32_t size = n < 15 ? 15 : n;
	*out = calloc(4 + size, 1);
	(*out)[0] = 0xFF;
	(*out)[1] = 0xFF;
	(*out)[2] = size & 0xFF;
	(*out)[3] = (size >> 8) & 0xFF;
	memcpy(*out + 4, p, n);
	*outSize = 4 + size;
	return 0;
}

void MP_NetworkReleaseBuffer(void *p)
{
	free(p);
}
