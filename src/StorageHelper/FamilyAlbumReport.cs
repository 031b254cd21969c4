/*
 * Declares an empty FamilyAlbumReport class with no members.
 */
using UnityEngine;

public class FamilyAlbumReport
{
}
