/*
 * Stand-in for mx5Gpower.dll, the panel PC board's native 5G module power library (a device),
 * so that mx-5Gpower-ctl runs off the board. It keeps the power state of each M.2 B socket in
 * the file mx5Gpower.state in the working folder, so that a state set by one run is read by the
 * next. Sockets are zero-based; a socket that doesn't exist, or a power value other than 0 or 1,
 * is answered with -1.
 */
#include <stdio.h>

#define SOCKETS 2
#define STATE_FILE "mx5Gpower.state"

static void load(int state[SOCKETS])
{
    FILE *f = fopen(STATE_FILE, "r");
    for (int i = 0; i < SOCKETS; i++)
        state[i] = 0;
    if (f == NULL)
        return;
    for (int i = 0; i < SOCKETS; i++)
        if (fscanf(f, "%d", &state[i]) != 1)
            break;
    fclose(f);
}

static int save(const int state[SOCKETS])
{
    FILE *f = fopen(STATE_FILE, "w");
    if (f == NULL)
        return -1;
    for (int i = 0; i < SOCKETS; i++)
        fprintf(f, "%d\n", state[i]);
    return fclose(f) == 0 ? 0 : -1;
}

int GetPowerStatus(int port)
{
    int state[SOCKETS];
    if (port < 0 || port >= SOCKETS)
        return -1;
    load(state);
    return state[port];
}

int SetPowerStatus(int port, int status)
{
    int state[SOCKETS];
    if (port < 0 || port >= SOCKETS || (status != 0 && status != 1))
        return -1;
    load(state);
    state[port] = status;
    return save(state);
}

int ResetModule(int port)
{
    if (port < 0 || port >= SOCKETS)
        return -1;
    /* A reset pulses the module's reset line; its power state stays as it is. */
    return 0;
}
