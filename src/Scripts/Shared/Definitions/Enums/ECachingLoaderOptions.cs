/*
 * Combinable loader options; each flag is a distinct bit, and None is zero.
 */
using System;

[Flags]
public enum ECachingLoaderOptions
{   
    None                    = 0,
    AccessLog               = 1 << 0,
    Instantiate             = 1 << 1,
    PrefabsPreCache         = 1 << 2,
    ComplexKey              = 1 << 3,
    NoResourcesCleanUp      = 1 << 4,
    DestroyResources        = 1 << 5,
}
