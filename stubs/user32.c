/* Stand-in for Windows' user32.dll: the four functions WDSClientUserInterface imports.
   There is no window ghosting to disable, the scroll position is always 0, messages are
   ignored and locking the window update always succeeds. */
void DisableProcessWindowsGhosting(void) {}
int GetScrollPos(void *hWnd, int nBar) { return 0; }
int SendMessage(void *hWnd, unsigned int msg, int wParam, int lParam) { return 0; }
int LockWindowUpdate(void *handle) { return 1; }
