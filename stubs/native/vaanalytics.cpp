// Stand-in for the video analytics library "VigilAnalytics.dll" that 001 Analytics/VideoAnalytics
// calls for a preset's figures: it knows no presets, so the defaults 001 fills in first stay.
#include "common.h"

EXPORT void VAGetPredefine(int, int, void*) {}
