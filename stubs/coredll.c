/* Stand-in for the Windows Mobile coredll.dll: the calls GalleDor makes, as no-ops that report
 * success. Built by GalleDor.csproj into libcoredll.so beside GalleDor.exe. */
#include <stdint.h>

int ShowWindow(void *hWnd, int nCmdShow) { return 1; }
int SendMessage(void *hWnd, unsigned msg, int wParam, int lParam) { return 0; }
void *SetPowerRequirement(const void *device, int state, int deviceFlags, void *systemState,
                          int stateFlags) { return (void *)1; }
int ReleasePowerRequirement(void *handle) { return 0; }
int PowerPolicyNotify(int message, int data) { return 1; }
void SystemIdleTimerReset(void) { }
int PlaySound(const void *sound, void *module, int flags) { return 1; }
int AlphaBlend(void *hdcDest, int xDest, int yDest, int cxDest, int cyDest, void *hdcSrc,
               int xSrc, int ySrc, int cxSrc, int cySrc, uint32_t blendFunction) { return 1; }
