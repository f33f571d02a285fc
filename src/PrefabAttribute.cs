using System;

// Marks a GameEngineSingleton whose instance is made from its data asset Resources/<type name>.
[AttributeUsage(AttributeTargets.Class)]
public class PrefabAttribute : Attribute
{
}
