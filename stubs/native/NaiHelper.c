/*
 * Stand-in for NaiHelper.dll, the device helper that reads the phone's ESN and NAI and hooks the
 * device's sensors, for the Express programs under Mono (RalleNix.dll calls it as NaiHelper.dll,
 * NAIHelper.dll and naihelper.dll). A GSM device has no ESN or NAI, so both come back empty, and
 * there are no sensors to hook.
 */
#include <stdlib.h>

void InitializeHelperDLL(void *hwnd) {}
void CleanupHelperDLL(void) {}
void InitializeNAI(void) {}
void GetESN(char *buf, int size) { if (size > 0) buf[0] = 0; }
void GetNAI(char *buf, int size) { if (size > 0) buf[0] = 0; }
