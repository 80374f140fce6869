using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum PokerActionState
{
	BeginAction = 0,
	EndAction = 1
}
