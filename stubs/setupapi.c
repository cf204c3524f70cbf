/* 替身：非 Windows 上代替 setupapi.dll */
#include <stdio.h>
#include <stdlib.h>

typedef struct
{
    int cbSize;
    char guid[16];
    int index;
} SP_DATA;

static char services[64][256], paths[64][1024];
static int count;

void *SetupDiGetClassDevs(void *guid, void *enumerator, void *parent, int flags)
{
    char *name = getenv("USBPRINT_DEVICES");
    FILE *file = name ? fopen(name, "r") : NULL;
    if (!file)
        return (void *)-1;
    for (count = 0; count < 64 && fscanf(file, "%255s %1023s", services[count], paths[count]) == 2; count++)
        ;
    fclose(file);
    return services;
}

int SetupDiEnumDeviceInterfaces(void *set, void *devInfo, void *guid, int index, SP_DATA *data)
{
    data->index = index;
    return index < count;
}

int SetupDiGetDeviceInterfaceDetail(void *set, SP_DATA *data, char *detail, int size, void *required, SP_DATA *devInfo)
{
    devInfo->index = data->index;
    return snprintf(detail + 4, size - 4, "%s", paths[data->index]) > 0;
}

int SetupDiGetDeviceRegistryProperty(void *set, SP_DATA *devInfo, int property, void *type, char *buffer, int size, void *required)
{
    return snprintf(buffer, size, "%s", services[devInfo->index]) > 0;
}

int SetupDiDestroyDeviceInfoList(void *set)
{
    return 1;
}
