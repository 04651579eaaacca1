/*
 * Stand-in for the two Windows functions that WiX's BootstrapperCore calls to split Burn's
 * command line: CommandLineToArgvW (shell32.dll) and LocalFree (kernel32.dll). Under Mono,
 * BootstrapperCore.dll.config maps both libraries to this one.
 */
#include <stddef.h>
#include <stdint.h>
#include <stdlib.h>

typedef uint16_t wchar16;

static int is_blank(wchar16 c)
{
    return c == ' ' || c == '\t';
}

/*
 * Splits a UTF-16 command line by the Windows rules: blanks separate arguments, double quotes
 * group blanks into one, and 2n backslashes before a quote give n backslashes while 2n+1 give n
 * backslashes and a literal quote. The pointers and the strings share one block, which LocalFree
 * releases.
 */
wchar16 **CommandLineToArgvW(const wchar16 *commandLine, int *argumentCount)
{
    size_t length = 0;
    while (commandLine[length])
    {
        length++;
    }

    /* Each argument but the last takes at least one character and one blank. */
    size_t maxArguments = length / 2 + 1;
    wchar16 **arguments = malloc(maxArguments * sizeof(wchar16 *) + (length + maxArguments) * sizeof(wchar16));
    if (arguments == NULL)
    {
        return NULL;
    }

    wchar16 *out = (wchar16 *)(arguments + maxArguments);
    const wchar16 *p = commandLine;
    int count = 0;
    for (;;)
    {
        while (is_blank(*p))
        {
            p++;
        }
        if (*p == 0)
        {
            break;
        }

        arguments[count++] = out;
        int quoted = 0;
        while (*p != 0 && (quoted || !is_blank(*p)))
        {
            if (*p == '\\')
            {
                size_t slashes = 0;
                while (*p == '\\')
                {
                    slashes++;
                    p++;
                }
                for (size_t i = 0; i < (*p == '"' ? slashes / 2 : slashes); i++)
                {
                    *out++ = '\\';
                }
                if (*p == '"' && slashes % 2 == 1)
                {
                    *out++ = *p++;
                }
            }
            else if (*p == '"')
            {
                quoted = !quoted;
                p++;
            }
            else
            {
                *out++ = *p++;
            }
        }
        *out++ = 0;
    }

    *argumentCount = count;
    return arguments;
}

void *LocalFree(void *memory)
{
    free(memory);
    return NULL;
}
