/// <summary>
/// Six named steps, Zero through Five, whose values match their names.
/// </summary>
internal enum Step
{
   Zero = 0,
   One = 1,
   Two = 2,
   Three = 3,
   Four = 4,
   Five = 5,
}
