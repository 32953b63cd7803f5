/*
 * A world is a LevelInfo with nothing added.
 */
using UnityEngine;

public class WorldInfo : LevelInfo
{
}
