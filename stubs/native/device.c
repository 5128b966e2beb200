/* Stand-in for an input device driver module (no device here): plays back a recording.
 * dd_init(path) reads the recording: frames separated by a line "---", each frame made of lines
 * "name v1 v2 ...". Frame 0 is shown after init; each dd_update moves to the next frame and
 * stays on the last. Inputs are the names in order of first appearance; an input missing from a
 * frame, an unknown name or an unknown index gives an InputData with channel 0. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_INPUTS 32
#define MAX_CHANNELS 64

typedef struct
{
    int channel;
    float *datas;
} InputData;

static char *s_names[MAX_INPUTS];
static int s_inputCount;
static InputData *s_frames; /* s_frameCount rows of MAX_INPUTS inputs */
static int s_frameCount;
static int s_current;
static InputData s_none;

static int find_input(const char *name)
{
    for (int i = 0; i < s_inputCount; i++)
        if (strcmp(s_names[i], name) == 0)
            return i;
    return -1;
}

void dd_release(void)
{
    for (int i = 0; i < s_frameCount * MAX_INPUTS; i++)
        free(s_frames[i].datas);
    for (int i = 0; i < s_inputCount; i++)
        free(s_names[i]);
    free(s_frames);
    s_frames = NULL;
    s_frameCount = s_inputCount = s_current = 0;
}

int dd_init(const char *path)
{
    char line[1024];
    FILE *file = path != NULL ? fopen(path, "r") : NULL;
    if (file == NULL)
        return 1;
    dd_release();
    s_frameCount = 1;
    s_frames = calloc(MAX_INPUTS, sizeof(InputData));
    while (fgets(line, sizeof line, file) != NULL)
    {
        char *name = strtok(line, " \t\r\n");
        if (name == NULL)
            continue;
        if (strcmp(name, "---") == 0)
        {
            s_frames = realloc(s_frames, (s_frameCount + 1) * MAX_INPUTS * sizeof(InputData));
            memset(s_frames + s_frameCount * MAX_INPUTS, 0, MAX_INPUTS * sizeof(InputData));
            s_frameCount++;
            continue;
        }
        int index = find_input(name);
        if (index < 0 && s_inputCount < MAX_INPUTS)
        {
            index = s_inputCount++;
            s_names[index] = strdup(name);
        }
        if (index < 0)
            continue;
        InputData *input = &s_frames[(s_frameCount - 1) * MAX_INPUTS + index];
        free(input->datas);
        input->datas = malloc(MAX_CHANNELS * sizeof(float));
        input->channel = 0;
        for (char *value; input->channel < MAX_CHANNELS && (value = strtok(NULL, " \t\r\n")) != NULL;)
            input->datas[input->channel++] = strtof(value, NULL);
    }
    fclose(file);
    return 0;
}

void dd_update(float deltaTime)
{
    (void)deltaTime;
    if (s_current + 1 < s_frameCount)
        s_current++;
}

const char *dd_deviceName(void)
{
    return "Recording playback device";
}

int dd_inputSize(void)
{
    return s_inputCount;
}

InputData *dd_getIndexInput(int index)
{
    if (index < 0 || index >= s_inputCount)
        return &s_none;
    return &s_frames[s_current * MAX_INPUTS + index];
}

InputData *dd_getInput(const char *name)
{
    return dd_getIndexInput(find_input(name));
}

const char *dd_getIndexInputName(int index)
{
    return index >= 0 && index < s_inputCount ? s_names[index] : NULL;
}
