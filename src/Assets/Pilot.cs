/*
 * Holds a pilot's name, its skill list and an int for each skill in skillsInActive.
 */
using System.Collections.Generic;

public class Pilot
{
    public string name;
    public List<Skill> skills = new List<Skill>();
    public Dictionary<Skill, int> skillsInActive = new Dictionary<Skill, int>();
}
