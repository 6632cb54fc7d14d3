/* Stand-in for the three user32.dll functions that CadHelper imports. There is no host main
   window here to activate, enable or focus, so each does nothing and reports no previous window. */
void *SetActiveWindow(void *hwnd) { return 0; }
int EnableWindow(void *hwnd, int enable) { return 0; }
void *SetFocus(void *hwnd) { return 0; }
