/*
 * Stand-in for user32.dll, built into the wizard's output folder, where Mono finds it for the
 * wizard's [DllImport("user32.dll")]. Mono has no Win32 windows: GetWindowRect finds no window and
 * BroadcastSystemMessage reaches no application.
 */
#include <stdint.h>

typedef struct
{
    int32_t left;
    int32_t top;
    int32_t right;
    int32_t bottom;
} RECT;

/* Returns FALSE, as for a window handle that names no window. */
int32_t GetWindowRect(void *window, RECT *rect)
{
    (void)window;
    (void)rect;
    return 0;
}

/* Returns 0: no application received the message. */
int32_t BroadcastSystemMessage(int32_t flags, int32_t *recipients, int32_t message, int32_t wParam, int32_t lParam)
{
    (void)flags;
    (void)recipients;
    (void)message;
    (void)wParam;
    (void)lParam;
    return 0;
}
