/* Stand-in for the Windows user32 calls the parts P/Invoke, built as libuser32.so for Mono.
   There are no native windows here: the desktop is the only window (handle 0, which Mono draws on as the root window; 1024 x 768),
   it is always in front and has no children, and no other window is found by name. */
#include <stdint.h>
#include <unistd.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

#define DESKTOP ((void *)0)

void *GetForegroundWindow(void) { return DESKTOP; }

int GetWindowRect(void *window, RECT *rect)
{
    if (window != DESKTOP || rect == 0) return 0;
    rect->left = 0; rect->top = 0; rect->right = 1024; rect->bottom = 768;
    return 1;
}

void *FindWindowExW(void *parent, void *childAfter, const void *className, const void *title) { return 0; }
void *FindWindowExA(void *parent, void *childAfter, const char *className, const char *title) { return 0; }
void *FindWindowW(const void *className, const void *title) { return 0; }
void *FindWindowA(const char *className, const char *title) { return 0; }
void *FindWindow(const char *className, const char *title) { return 0; }

/* No key is ever down. */
short GetAsyncKeyState(int key) { return 0; }

/* No window takes messages. */
int PostMessageW(void *window, unsigned message, intptr_t wparam, intptr_t lparam) { return window == DESKTOP; }

/* Nothing is ever signalled: waits the given time, then answers WAIT_TIMEOUT (258). */
int MsgWaitForMultipleObjects(int count, void *handles, int waitAll, int milliseconds, int wakeMask)
{
    if (milliseconds > 0) usleep((useconds_t)milliseconds * 1000);
    return 258;
}
