// Stand-in for the key verification library (libKeyVerification_x64 / _x86) that
// NativeCodeManager.check_key calls. It always refuses: the licence check stays in force and no
// key is accepted.
#include <cstdint>

#ifdef _WIN32
#define EXPORT extern "C" __declspec(dllexport)
#else
#define EXPORT extern "C" __attribute__((visibility("default")))
#endif

// A C# bool without MarshalAs is a 4-byte Win32 BOOL; strings are UTF-16.
EXPORT int32_t CheckKey_new(const char16_t*, const char16_t*, const char16_t*)
{
    return 0;
}
