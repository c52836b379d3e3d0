// Stand-in for the kernel32 functions that ProcessHelper imports (CreateToolhelp32Snapshot,
// Process32First, Process32Next, CloseHandle), for running under Mono on Linux, where there is no
// kernel32. It lists the running processes from /proc: each one's id and its name as
// /proc/PID/comm gives it. Built as libkernel32.so and given to Mono by LD_PRELOAD (see README).
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

// PROCESSENTRY32 as kernel32 lays it out, MAX_PATH (260) characters of name included.
typedef struct
{
    uint32_t dwSize;
    uint32_t cntUsage;
    uint32_t th32ProcessID;
    void *th32DefaultHeapID;
    uint32_t th32ModuleID;
    uint32_t cntThreads;
    uint32_t th32ParentProcessID;
    int32_t pcPriClassBase;
    uint32_t dwFlags;
    char szExeFile[260];
} PROCESSENTRY32;

typedef struct
{
    size_t Count;
    size_t Next;
    PROCESSENTRY32 *Entries;
} Snapshot;

void *CreateToolhelp32Snapshot(uint32_t dwFlags, uint32_t th32ProcessID)
{
    DIR *Proc = opendir("/proc");
    // INVALID_HANDLE_VALUE, as the real function fails.
    if (Proc == NULL) { return (void *)-1; }

    Snapshot *Snap = calloc(1, sizeof(Snapshot));
    size_t Capacity = 0;
    struct dirent *Item;
    while ((Item = readdir(Proc)) != NULL)
    {
        if (!isdigit((unsigned char)Item->d_name[0])) { continue; }

        char Path[300];
        snprintf(Path, sizeof(Path), "/proc/%s/comm", Item->d_name);
        FILE *Comm = fopen(Path, "r");
        // The process may have ended since the folder was listed.
        if (Comm == NULL) { continue; }

        if (Snap->Count == Capacity)
        {
            Capacity = Capacity ? Capacity * 2 : 256;
            Snap->Entries = realloc(Snap->Entries, Capacity * sizeof(PROCESSENTRY32));
        }
        PROCESSENTRY32 *Entry = &Snap->Entries[Snap->Count];
        memset(Entry, 0, sizeof(PROCESSENTRY32));
        Entry->th32ProcessID = (uint32_t)strtoul(Item->d_name, NULL, 10);
        if (fgets(Entry->szExeFile, sizeof(Entry->szExeFile), Comm) != NULL)
        {
            Entry->szExeFile[strcspn(Entry->szExeFile, "\n")] = '\0';
            Snap->Count++;
        }
        fclose(Comm);
    }
    closedir(Proc);
    return Snap;
}

static int Fill(Snapshot *Snap, PROCESSENTRY32 *pe)
{
    // As the real functions do, refuse a caller whose structure is smaller than this one.
    if (pe->dwSize < sizeof(PROCESSENTRY32) || Snap->Next >= Snap->Count) { return 0; }
    uint32_t Size = pe->dwSize;
    *pe = Snap->Entries[Snap->Next++];
    pe->dwSize = Size;
    return 1;
}

int Process32First(void *Handle, PROCESSENTRY32 *pe)
{
    ((Snapshot *)Handle)->Next = 0;
    return Fill((Snapshot *)Handle, pe);
}

int Process32Next(void *Handle, PROCESSENTRY32 *pe)
{
    return Fill((Snapshot *)Handle, pe);
}

int CloseHandle(void *Handle)
{
    Snapshot *Snap = Handle;
    free(Snap->Entries);
    free(Snap);
    return 1;
}
