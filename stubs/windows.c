/*
 * Stand-in for the Windows API that src/Program.cs imports (user32.dll, User32.dll, kernel32),
 * so that the program runs under Mono on Linux. It is not Windows: the console calls succeed and
 * do nothing, since the program already writes to the terminal it was started from; the
 * foreground window belongs to the process that started the program; no window is ever found.
 */
#include <unistd.h>

int AllocConsole(void) { return 1; }

int FreeConsole(void) { return 1; }

int AttachConsole(int dwProcessId) { return 1; }

void *GetForegroundWindow(void) { return (void *)1; }

unsigned int GetWindowThreadProcessId(void *hWnd, int *lpdwProcessId)
{
    *lpdwProcessId = (int)getppid();
    return (unsigned int)getppid();
}

int FindWindow(const char *lpClassName, const char *lpWindowName) { return 0; }

int SetForegroundWindow(int hWnd) { return 0; }
