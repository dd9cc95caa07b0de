/*
 * Stand-in for MAPI32.DLL, the Simple MAPI mail client interface, built into the wizard's output
 * folder. MAPISendMail does what a mail client does with a prepared message: here it writes the
 * message (recipients, subject, body) to a file in the outbox folder $MAPI_OUTBOX (default
 * /tmp/mapi-outbox) and copies each attachment beside it.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define SUCCESS_SUCCESS 0
#define MAPI_E_FAILURE 2
#define MAPI_E_ATTACHMENT_NOT_FOUND 11

typedef struct
{
    uint32_t reserved;
    uint32_t recipClass;
    char *name;
    char *address;
    uint32_t entryIdSize;
    void *entryId;
} MapiRecipDesc;

typedef struct
{
    uint32_t reserved;
    uint32_t flags;
    int32_t position;
    char *path;
    char *name;
    void *type;
} MapiFileDesc;

typedef struct
{
    uint32_t reserved;
    char *subject;
    char *noteText;
    char *messageType;
    char *dateReceived;
    char *conversationId;
    uint32_t flags;
    MapiRecipDesc *originator;
    uint32_t recipCount;
    MapiRecipDesc *recips;
    uint32_t fileCount;
    MapiFileDesc *files;
} MapiMessage;

static int copy_file(const char *from, const char *to)
{
    FILE *in = fopen(from, "rb");
    if (in == NULL)
    {
        return 0;
    }
    FILE *out = fopen(to, "wb");
    if (out == NULL)
    {
        fclose(in);
        return 0;
    }
    char buffer[4096];
    size_t read;
    while ((read = fread(buffer, 1, sizeof buffer, in)) > 0)
    {
        fwrite(buffer, 1, read, out);
    }
    fclose(in);
    fclose(out);
    return 1;
}

uint32_t MAPISendMail(void *session, uintptr_t uiParam, MapiMessage *message, uint32_t flags, uint32_t reserved)
{
    (void)session;
    (void)uiParam;
    (void)flags;
    (void)reserved;

    const char *outbox = getenv("MAPI_OUTBOX");
    if (outbox == NULL || outbox[0] == '\0')
    {
        outbox = "/tmp/mapi-outbox";
    }
    mkdir(outbox, 0777);

    static int sequence;
    char name[4096];
    snprintf(name, sizeof name, "%s/mail-%ld-%d-%d", outbox, (long)time(NULL), (int)getpid(), ++sequence);

    char path[4200];
    snprintf(path, sizeof path, "%s.txt", name);
    FILE *mail = fopen(path, "w");
    if (mail == NULL)
    {
        return MAPI_E_FAILURE;
    }
    for (uint32_t i = 0; i < message->recipCount; i++)
    {
        fprintf(mail, "To: %s <%s>\n", message->recips[i].name ? message->recips[i].name : "",
                message->recips[i].address ? message->recips[i].address : "");
    }
    fprintf(mail, "Subject: %s\n", message->subject ? message->subject : "");
    for (uint32_t i = 0; i < message->fileCount; i++)
    {
        const char *file = message->files[i].name ? message->files[i].name : message->files[i].path;
        fprintf(mail, "Attachment: %s\n", file);
        char copy[8400];
        snprintf(copy, sizeof copy, "%s-%s", name, strrchr(file, '/') ? strrchr(file, '/') + 1 : file);
        if (!copy_file(message->files[i].path, copy))
        {
            fclose(mail);
            return MAPI_E_ATTACHMENT_NOT_FOUND;
        }
    }
    fprintf(mail, "\n%s\n", message->noteText ? message->noteText : "");
    fclose(mail);
    return SUCCESS_SUCCESS;
}
