/*
 * Holds one solution step: a place, a character or both, plus feedback text. NONE fills whichever
 * one the two-argument constructors leave out.
 */
using System;

/// <summary>
/// Describes problem atom: simple building block of a 
/// complex, flexible narrative
/// </summary>
public class ProblemAtom
{
    public TownMap.Location PlaceToVisit;
    public NPC.NPCName CharacterToVisit;
    public String SuccessFeedback;
    /// <summary>
    /// Starts false, and nothing in this file sets it.
    /// </summary>
    public bool Solved;

    public ProblemAtom(TownMap.Location PlaceToVisit, String SuccessFeedback)
        : this(PlaceToVisit, NPC.NPCName.NONE, SuccessFeedback)
    {
    }

    public ProblemAtom(NPC.NPCName CharacterToVisit, String SuccessFeedback)
        : this(TownMap.Location.NONE, CharacterToVisit, SuccessFeedback)
    {
    }

    public ProblemAtom(TownMap.Location PlaceToVisit, NPC.NPCName CharacterToVisit, String SuccessFeedback)
    {
        this.PlaceToVisit = PlaceToVisit;
        this.CharacterToVisit = CharacterToVisit;
        this.SuccessFeedback = SuccessFeedback;
    }

}
