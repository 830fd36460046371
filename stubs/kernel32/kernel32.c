/*
 * Stand-in for the three kernel32.dll locale calls that 010_WindowsRegionalSettings makes, used
 * only off Windows, where Mono does not map them (010's WindowsRegionalSettings.dll.config points
 * kernel32.dll here). It answers from the machine's locale, LANG (e.g. en_US.UTF-8), through a small
 * table; a locale that the table lacks answers as Windows does when no location is set.
 */
#include <stdlib.h>
#include <string.h>

#define GEOCLASS_NATION 16
#define GEO_FRIENDLYNAME 8
#define GEOID_NOT_AVAILABLE (-1)
#define LOCALE_CUSTOM_DEFAULT 0x0C00

static const struct { const char *locale; int lcid; int geoId; const char *name; } s_locales[] = {
    { "en_US", 0x0409, 244, "United States" },
    { "en_GB", 0x0809, 242, "United Kingdom" },
    { "en_CA", 0x1009, 39, "Canada" },
    { "en_AU", 0x0C09, 12, "Australia" },
    { "en_IN", 0x4009, 113, "India" },
    { "de_DE", 0x0407, 94, "Germany" },
    { "fr_FR", 0x040C, 84, "France" },
    { "it_IT", 0x0410, 118, "Italy" },
    { "es_ES", 0x0C0A, 217, "Spain" },
    { "ro_RO", 0x0418, 200, "Romania" },
    { "ja_JP", 0x0411, 122, "Japan" },
};

/* The table row for LANG's language and territory, or -1. */
static int current_locale(void)
{
    const char *lang = getenv("LANG");
    size_t i;

    for (i = 0; lang != NULL && i < sizeof(s_locales) / sizeof(s_locales[0]); i++)
    {
        size_t n = strlen(s_locales[i].locale);
        if (strncmp(lang, s_locales[i].locale, n) == 0 && (lang[n] == '\0' || lang[n] == '.' || lang[n] == '@'))
            return (int)i;
    }
    return -1;
}

int GetUserGeoID(int geoClass)
{
    int row = current_locale();
    if (geoClass != GEOCLASS_NATION || row < 0)
        return GEOID_NOT_AVAILABLE;
    return s_locales[row].geoId;
}

int GetUserDefaultLCID(void)
{
    int row = current_locale();
    return row < 0 ? LOCALE_CUSTOM_DEFAULT : s_locales[row].lcid;
}

/* Writes the location's name; returns the characters written with the terminator, 0 on failure. */
int GetGeoInfo(int geoId, int geoType, char *geoData, int cchData, int langId)
{
    size_t i;
    (void)langId;

    for (i = 0; geoType == GEO_FRIENDLYNAME && i < sizeof(s_locales) / sizeof(s_locales[0]); i++)
    {
        int needed = (int)strlen(s_locales[i].name) + 1;
        if (s_locales[i].geoId != geoId)
            continue;
        if (cchData < needed)
            return 0;
        memcpy(geoData, s_locales[i].name, (size_t)needed);
        return needed;
    }
    return 0;
}
