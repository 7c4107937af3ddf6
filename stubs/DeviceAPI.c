/* Stand-in for DeviceAPI.dll, the device's USB functions: the four that USBModeSwitch.cs calls.
 * The device's mode lives in the file DeviceAPI.mode in the working directory (1 storage card,
 * 2 flash, 3 ActiveSync); no file reads as 0. A setter returns true only when its write succeeded. */
#include <stdio.h>

#define MODE_FILE "DeviceAPI.mode"

int usb_device_get_current_mode(void)
{
    int mode = 0;
    FILE *f = fopen(MODE_FILE, "r");
    if (f)
    {
        if (fscanf(f, "%d", &mode) != 1)
            mode = 0;
        fclose(f);
    }
    return mode;
}

static int set_mode(int mode)
{
    FILE *f = fopen(MODE_FILE, "w");
    if (!f)
        return 0;
    int written = fprintf(f, "%d\n", mode) > 0;
    return fclose(f) == 0 && written;
}

int usb_device_storage_card_as_udisk(void) { return set_mode(1); }
int usb_device_flash_as_udisk(void) { return set_mode(2); }
int usb_device_set_as_activeSync(void) { return set_mode(3); }
