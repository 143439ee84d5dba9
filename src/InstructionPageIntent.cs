/*
 * Plain data holder pairing a pattern ID with a fade-in direction.
 */
using UnityEngine;

public class InstructionPageIntent {
	public int m_PatternID;
	public int m_FadeInDirection;
}
