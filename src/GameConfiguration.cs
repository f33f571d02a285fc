/*
 * Serializable holder with a single bool field and no behaviour.
 */
using System;

[Serializable]
public class GameConfiguration
{
    public bool dummy;	
}
