/*
 * PlacEntry: a plain stand-in for the native integration engine of the composition solver.
 * It keeps a small table of global store slots and, on each integration call, walks the CHMs
 * of every pipeline and advances each one's time by one step. It computes no hydraulics.
 */
#ifndef PLACENTRY_H
#define PLACENTRY_H

#define PLAC_EXPORT __attribute__((visibility("default")))

/* Mirrors Framework.PipeLineInt. */
typedef struct PipeLineInt
{
    void* MyFUnitOpHandle;          /* FUnitOpHandleInt* */
    int NetworkDimension;
    int NetworkID;
} PipeLineInt;

/* Mirrors Framework.FUnitOpHandleInt. */
typedef struct FUnitOpHandleInt
{
    void* MyUnitOPSummary;
    void* FirstCHM;                 /* FCHM* */
    void* LastCHM;
    void* SideCHM;
} FUnitOpHandleInt;

/* Mirrors Framework.FortranMDO. */
typedef struct FortranMDO
{
    int ModelIndex;
    int status;
    void* ModelAddress;             /* FPlac* */
    void* IntegrationAddress;
} FortranMDO;

/* Mirrors the leading fields of Framework.FCHM, the only ones read here; the rest is the C# side's. */
typedef struct FCHM
{
    FortranMDO MyMDO;
    void* MyFBoundaryCondition;
    void* Left;                     /* FCHM* */
    void* Right;
    void* Side;
    int BeginninOfGrid;
    int EndOfGrid;
} FCHM;

/* Mirrors Composition.CompositionSolver.FPlac (Sequential, Pack = 8). */
#pragma pack(push, 8)
typedef struct FPlac
{
    int lclNADINT;
    int lclMXAUTO;
    double lclARFRCT;
    double lclRECFTC;
    double lclEPSO;
    int lclOITMAX;
    double lclFIFG;
    double lclRXTRPH;
    double lclMAXVOL;
    double lclTIMET;
    int lclNPHASE;
    int lclIENERGY;
    int lclDISSIP;
    int lclTRANSI;
    int lclICFLOW;
    int lclIPHASE;
    int lcllower_index;
    int lclupper_index;
    int lclFRICFLAG;
    int lclComponent_Number;
    int lclStatus;
    double lclDTMIN;
    double lclDTMAX;
    double lclDelt;
    double lclTEND;
    double lclEDINT;
    double lclRECINT;
    int lclNVISC;
    double lclPINVER;
    int lclNOILWT;
    int lclSLIPMODE;
    double lclPOILWT;
    int lclIFFM;
    int lclNFREQ;
    double lclPTRANS;
    int lclGasLiftID;
    int lclNCPDS;
    void* lclIDAddress;
    void* lclIDAddressClone;
    void* lclMWAddress;
    void* lclMWAddressClone;
    int lclCompMode;
    double lclCompTcrit;
    double lclCompPcrit;
    double lclCompCcrit;
} FPlac;
#pragma pack(pop)

/* Error codes the stand-in returns. */
enum
{
    PLAC_OK = 0,
    PLAC_NO_FREE_SLOT = 1,
    PLAC_INDEX_OUT_OF_RANGE = 2,
    PLAC_SLOT_NOT_IN_USE = 3,
    PLAC_NULL_ADDRESS = 4,
    PLAC_NO_PIPELINE = 5
};

PLAC_EXPORT void AHD_CONSTRUCTOR(int* errCode);
PLAC_EXPORT void AHD_DESTRUCTOR(int* errCode);
PLAC_EXPORT void AHD_NEW(int* gsIndex, int* errCode);
PLAC_EXPORT void AHD_RESET(int* gsIndex, int* errCode);
PLAC_EXPORT void AHD_DEALLOCATE(int* gsIndex, int* errCode);
PLAC_EXPORT void AHD_GETERRORMSG(int* errorID, char* errorMsg, int strLen);
PLAC_EXPORT int PPLINTEGRATEPLAC(long long PLAdd, void* messages, void* flash, void* blend, int* gsIndex);

#endif
