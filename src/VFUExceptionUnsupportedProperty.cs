/*
 * Signals that the camera reports a requested property as unavailable.
 */
using System;

class VFUExceptionUnsupportedProperty : Exception
{
    public VFUExceptionUnsupportedProperty()
        : base()
    {
    }
}
