/*
 * Thrown when stage detection finds no translation stage; it carries only a message.
 */
using System;

namespace Jallavia.Hardware.HySpex;

public class StageNotFoundException : Exception
{
    public StageNotFoundException(string msg): base(msg)
    {
    }

}
