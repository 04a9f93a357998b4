/*
 * PlacEntry: a plain stand-in for the native integration engine of the composition solver.
 * It computes no hydraulics: the fluids come back as they went in and the flow regime stays 0.
 * It only keeps the global store slots and advances each CHM's FPlac by one time step.
 */
#include <stdio.h>
#include "PlacEntry.h"

#define SLOTS 64
#define MAX_WALK 100000

static int solvers;
static int inUse[SLOTS];

static int CheckSlot(const int* gsIndex)
{
    if (*gsIndex < 0 || *gsIndex >= SLOTS)
    {
        return PLAC_INDEX_OUT_OF_RANGE;
    }
    return inUse[*gsIndex] ? PLAC_OK : PLAC_SLOT_NOT_IN_USE;
}

void AHD_CONSTRUCTOR(int* errCode)
{
    solvers++;
    *errCode = PLAC_OK;
}

void AHD_DESTRUCTOR(int* errCode)
{
    if (solvers > 0)
    {
        solvers--;
    }
    *errCode = PLAC_OK;
}

void AHD_NEW(int* gsIndex, int* errCode)
{
    for (int i = 0; i < SLOTS; i++)
    {
        if (!inUse[i])
        {
            inUse[i] = 1;
            *gsIndex = i;
            *errCode = PLAC_OK;
            return;
        }
    }
    *errCode = PLAC_NO_FREE_SLOT;
}

void AHD_RESET(int* gsIndex, int* errCode)
{
    *errCode = CheckSlot(gsIndex);
}

void AHD_DEALLOCATE(int* gsIndex, int* errCode)
{
    *errCode = CheckSlot(gsIndex);
    if (*errCode == PLAC_OK)
    {
        inUse[*gsIndex] = 0;
    }
}

void AHD_GETERRORMSG(int* errorID, char* errorMsg, int strLen)
{
    static const char* texts[] =
    {
        "No error",
        "No free global store slot",
        "Global store index out of range",
        "Global store slot not in use",
        "Pipeline address is zero",
        "Network dimension below 1"
    };
    int id = *errorID;
    const char* text = id >= 0 && id < (int)(sizeof texts / sizeof texts[0]) ? texts[id] : "Unknown error code";
    if (errorMsg != NULL && strLen > 0)
    {
        snprintf(errorMsg, (size_t)strLen, "%s", text);
    }
}

/* One time step for one CHM: lclDelt when within [lclDTMIN, lclDTMAX], else lclDTMAX. */
static void Step(const FCHM* chm)
{
    FPlac* plac = (FPlac*)chm->MyMDO.ModelAddress;
    if (plac == NULL)
    {
        return;
    }
    if (!(plac->lclDelt >= plac->lclDTMIN && plac->lclDelt <= plac->lclDTMAX))
    {
        plac->lclDelt = plac->lclDTMAX;
    }
    plac->lclTIMET += plac->lclDelt;
}

int PPLINTEGRATEPLAC(long long PLAdd, void* messages, void* flash, void* blend, int* gsIndex)
{
    (void)messages;
    (void)flash;
    (void)blend;
    int err = CheckSlot(gsIndex);
    if (err != PLAC_OK)
    {
        return err;
    }
    if (PLAdd == 0)
    {
        return PLAC_NULL_ADDRESS;
    }
    const PipeLineInt* lines = (const PipeLineInt*)(size_t)PLAdd;
    int count = lines[0].NetworkDimension;
    if (count < 1)
    {
        return PLAC_NO_PIPELINE;
    }
    for (int p = 0; p < count; p++)
    {
        const FUnitOpHandleInt* handle = (const FUnitOpHandleInt*)lines[p].MyFUnitOpHandle;
        if (handle == NULL)
        {
            continue;
        }
        /* Along Right to the CHM with EndOfGrid; a NULL Right, a return to FirstCHM or the bound ends a broken chain. */
        const FCHM* first = (const FCHM*)handle->FirstCHM;
        const FCHM* chm = first;
        for (int n = 0; chm != NULL && n < MAX_WALK; n++)
        {
            Step(chm);
            chm = chm->EndOfGrid ? NULL : (const FCHM*)chm->Right;
            if (chm == first)
            {
                break;
            }
        }
        if (handle->SideCHM != NULL)
        {
            Step((const FCHM*)handle->SideCHM);
        }
    }
    return PLAC_OK;
}
