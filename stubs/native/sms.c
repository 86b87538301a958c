/*
 * Stand-in for sms.dll, the Windows Mobile SMS library, for the Express programs under Mono.
 * SmsGetPhoneNumber gives the device's own number: the environment variable WM_PHONE_NUMBER,
 * else 5555550100. The SMS_ADDRESS it fills is a 4-byte address type (left unknown) and the
 * number in UTF-16.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

int SmsGetPhoneNumber(unsigned char *address)
{
	const char *number = getenv("WM_PHONE_NUMBER");
	size_t i;
	if (!number || !*number)
		number = "5555550100";
	memset(address, 0, 4 + 2 * 256);
	for (i = 0; number[i] && i < 255; i++)
		address[4 + 2 * i] = (unsigned char)number[i];
	return 0;
}
