// Stand-in for the native gesture engine (Gesture2LaunchEngine_x64 / _x86) that NativeCodeManager
// calls. The real engine, with the touch-input device behind it, is not rebuilt: this one keeps
// the gestures, switches, bindings and custom actions, recognises a stroke by its sequence of
// compass directions, and accepts the capture, hotkey and charm-bar calls without a device.
//
// Exports are cdecl with UTF-16 strings, as the DllImports declare. A C# bool without MarshalAs
// is a 4-byte Win32 BOOL, and a buffer's size counts 16-bit units, terminator included.
//
// Files: `gestures.txt` in the gesture folder holds the built-in gestures; gestures.txt,
// switches.txt, bindings.txt and actions.txt in the user folder hold the rest, so they survive a
// restart. Each line is a name, a tab and a value, in UTF-8. A direction sequence is written in
// keypad digits: 8 up, 2 down, 4 left, 6 right, 7 9 1 3 the diagonals.
#define _SILENCE_CXX17_CODECVT_HEADER_DEPRECATION_WARNING
#include <algorithm>
#include <cmath>
#include <codecvt>
#include <cstdint>
#include <cstdio>
#include <locale>
#include <map>
#include <string>
#include <utility>
#include <vector>

#ifdef _WIN32
#include <windows.h>
#include <shellapi.h>
#define EXPORT extern "C" __declspec(dllexport)
#else
#define EXPORT extern "C" __attribute__((visibility("default")))
#endif

typedef std::u16string text;
typedef std::map<text, text> table;

namespace
{
const text UNRECOGNIZED = u"_NO_GESTURE_FOUND_";
const text NO_ACTION = u"__NULLACTION_FOUND__";
const text GLOBAL_SWITCH = u"GLOBAL";
// A stroke smaller than this, in its own units, is a dab and gives no directions.
const double MIN_SIZE = 20.0;
// A step is this share of the stroke's size; a direction is kept when it covers this share of
// the stroke's whole travel.
const double STEP_SHARE = 0.1;
const double MIN_DIRECTION_SHARE = 0.1;

text userFolder;
std::vector<std::pair<text, text>> builtinGestures;
table userGestures, switches, bindings, actions;

std::wstring_convert<std::codecvt_utf8_utf16<char16_t>, char16_t> utf8;

text arg(const char16_t* s)
{
    return s ? text(s) : text();
}

FILE* openFile(const text& folder, const char* name, const char* mode)
{
    text path = folder + u"/" + utf8.from_bytes(name);
#ifdef _WIN32
    std::wstring wide(path.begin(), path.end());
    std::wstring wmode(mode, mode + std::char_traits<char>::length(mode));
    return _wfopen(wide.c_str(), wmode.c_str());
#else
    for (char16_t& c : path)
    {
        if (c == u'\\') c = u'/';
    }
    return std::fopen(utf8.to_bytes(path).c_str(), mode);
#endif
}

// Lines without a tab, such as a comment, are skipped.
std::vector<std::pair<text, text>> load(const text& folder, const char* name)
{
    std::vector<std::pair<text, text>> entries;
    FILE* file = openFile(folder, name, "rb");
    if (!file) return entries;
    std::string bytes;
    char chunk[4096];
    for (size_t n; (n = std::fread(chunk, 1, sizeof chunk, file)) > 0;) bytes.append(chunk, n);
    std::fclose(file);
    size_t start = 0;
    while (start < bytes.size())
    {
        size_t end = bytes.find('\n', start);
        if (end == std::string::npos) end = bytes.size();
        std::string line = bytes.substr(start, end - start);
        if (!line.empty() && line.back() == '\r') line.pop_back();
        size_t tab = line.find('\t');
        if (tab != std::string::npos)
        {
            entries.emplace_back(utf8.from_bytes(line.substr(0, tab)), utf8.from_bytes(line.substr(tab + 1)));
        }
        start = end + 1;
    }
    return entries;
}

table loadTable(const char* name)
{
    std::vector<std::pair<text, text>> entries = load(userFolder, name);
    return table(entries.begin(), entries.end());
}

void save(const table& entries, const char* name)
{
    FILE* file = openFile(userFolder, name, "wb");
    if (!file) return;
    for (const auto& entry : entries)
    {
        std::string line = utf8.to_bytes(entry.first + u"\t" + entry.second + u"\n");
        std::fwrite(line.data(), 1, line.size(), file);
    }
    std::fclose(file);
}

// Writes s and its terminator into a buffer of size units; 0 when it does not fit.
uint32_t put(const text& s, char16_t* buffer, int size)
{
    if (!buffer || s.size() >= static_cast<size_t>(size)) return 0;
    s.copy(buffer, s.size());
    buffer[s.size()] = 0;
    return 1;
}

// The points string holds pairs of units, x then y. A step is taken each time the stroke has
// travelled a share of its size from the last step's point, in the nearest of the eight compass
// directions. A direction that covers only a small share of the whole travel, such as the step
// that cuts a corner, is dropped, and equal neighbours are merged, so the sequence comes from the
// shape and not from its size or place.
text directions(const text& points)
{
    static const char16_t keypad[8] = {u'6', u'9', u'8', u'7', u'4', u'1', u'2', u'3'};
    const double pi = 3.14159265358979323846;
    text sequence;
    if (points.size() < 2) return sequence;
    double left = points[0], right = left, top = points[1], bottom = top;
    for (size_t i = 2; i + 1 < points.size(); i += 2)
    {
        left = std::min<double>(left, points[i]);
        right = std::max<double>(right, points[i]);
        top = std::min<double>(top, points[i + 1]);
        bottom = std::max<double>(bottom, points[i + 1]);
    }
    double size = std::max(right - left, bottom - top);
    if (size < MIN_SIZE) return sequence;
    std::vector<std::pair<char16_t, double>> runs;
    double total = 0, x0 = points[0], y0 = points[1];
    for (size_t i = 2; i + 1 < points.size(); i += 2)
    {
        double dx = points[i] - x0, dy = points[i + 1] - y0, travel = std::hypot(dx, dy);
        if (travel < size * STEP_SHARE) continue;
        // Screen y grows downwards, so up is -dy.
        int sector = static_cast<int>(std::lround(std::atan2(-dy, dx) / (pi / 4))) & 7;
        if (runs.empty() || runs.back().first != keypad[sector]) runs.emplace_back(keypad[sector], 0.0);
        runs.back().second += travel;
        total += travel;
        x0 = points[i];
        y0 = points[i + 1];
    }
    for (const auto& run : runs)
    {
        if (run.second >= total * MIN_DIRECTION_SHARE && (sequence.empty() || sequence.back() != run.first)) sequence += run.first;
    }
    return sequence;
}

bool isGesture(const text& name)
{
    for (const auto& gesture : builtinGestures)
    {
        if (gesture.first == name) return true;
    }
    return userGestures.count(name) != 0;
}
}

EXPORT void OpenGestureManager(const char16_t* path, const char16_t* userpath)
{
    userFolder = arg(userpath);
    builtinGestures = load(arg(path), "gestures.txt");
    userGestures = loadTable("gestures.txt");
    switches = loadTable("switches.txt");
    bindings = loadTable("bindings.txt");
    actions = loadTable("actions.txt");
}

EXPORT void CloseGestureManager()
{
    builtinGestures.clear();
    userGestures.clear();
    switches.clear();
    bindings.clear();
    actions.clear();
}

EXPORT uint32_t recognizeGesture(const char16_t* points, char16_t* ret, int size)
{
    text sequence = directions(arg(points));
    if (sequence.empty()) return put(UNRECOGNIZED, ret, size);
    for (const auto& gesture : builtinGestures)
    {
        if (gesture.second == sequence) return put(gesture.first, ret, size);
    }
    for (const auto& gesture : userGestures)
    {
        if (gesture.second == sequence) return put(gesture.first, ret, size);
    }
    return put(UNRECOGNIZED, ret, size);
}

// Every name, comma-separated, the built-in ones first.
EXPORT uint32_t GetAllGestures(char16_t* buffer, int size)
{
    text names;
    for (const auto& gesture : builtinGestures) names += (names.empty() ? u"" : u",") + gesture.first;
    for (const auto& gesture : userGestures) names += (names.empty() ? u"" : u",") + gesture.first;
    return put(names, buffer, size);
}

EXPORT int32_t AddOneGesture(const char16_t* name, const char16_t* points)
{
    userGestures[arg(name)] = directions(arg(points));
    save(userGestures, "gestures.txt");
    return 1;
}

EXPORT int32_t RemoveOneGesture(const char16_t* name)
{
    if (userGestures.erase(arg(name)) == 0) return 0;
    save(userGestures, "gestures.txt");
    return 1;
}

// A switch is off until it is set.
EXPORT int32_t GetGestureSwitch(const char16_t* gestureName)
{
    auto found = switches.find(arg(gestureName));
    return found != switches.end() && found->second == u"1";
}

EXPORT int32_t SetGestureSwitch(const char16_t* gestureName, int32_t new_val)
{
    text name = arg(gestureName);
    if (name != GLOBAL_SWITCH && !isGesture(name)) return 0;
    switches[name] = new_val ? u"1" : u"0";
    save(switches, "switches.txt");
    return 1;
}

EXPORT uint32_t GetActionOfGesture(const char16_t* gestureName, char16_t* buffer, int size)
{
    auto found = bindings.find(arg(gestureName));
    return put(found != bindings.end() ? found->second : NO_ACTION, buffer, size);
}

// The action "NULL" unbinds the gesture.
EXPORT int32_t SetGestureToAction(const char16_t* gestureName, const char16_t* actionName)
{
    text action = arg(actionName);
    if (action == u"NULL")
    {
        bindings.erase(arg(gestureName));
    }
    else
    {
        bindings[arg(gestureName)] = action;
    }
    save(bindings, "bindings.txt");
    return 1;
}

EXPORT int32_t AddCustomAction(const char16_t* actionName, const char16_t* value)
{
    actions[arg(actionName)] = arg(value);
    save(actions, "actions.txt");
    return 1;
}

// The 32-bit FNV-1a hash of the path's UTF-16LE bytes.
EXPORT uint32_t GetFnvHash(const char16_t* path)
{
    uint32_t hash = 2166136261u;
    for (char16_t unit : arg(path))
    {
        hash = (hash ^ (unit & 0xFF)) * 16777619u;
        hash = (hash ^ (unit >> 8)) * 16777619u;
    }
    return hash;
}

// The stand-in knows no Store apps.
EXPORT int32_t GetMetroKeyArrary(char16_t*, int)
{
    return 0;
}

EXPORT void* GetFileLargeIcon(const char16_t* path)
{
#ifdef _WIN32
    SHFILEINFOW info = {};
    SHGetFileInfoW(reinterpret_cast<const wchar_t*>(path), 0, &info, sizeof info, SHGFI_ICON | SHGFI_LARGEICON);
    return info.hIcon;
#else
    (void)path;
    return nullptr;
#endif
}

// The touch device, the hotkey and the charm bar are not rebuilt: these calls are accepted.
EXPORT void OpenTouchCapturer() {}
EXPORT void CloseTouchCapturer() {}
EXPORT void SetHotKey(int32_t, uint32_t) {}
EXPORT void SetCharmBarCptEnable(int32_t) {}
EXPORT void OpenActionManager(const char16_t*) {}
EXPORT void CloseActionNanager() {}
