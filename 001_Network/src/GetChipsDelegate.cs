using System.Collections.Generic;

/// <summary>
/// Hands a chip animation its chips when its turn comes (not when it is queued).
/// </summary>
public delegate List<Chip> GetChipsDelegate();
