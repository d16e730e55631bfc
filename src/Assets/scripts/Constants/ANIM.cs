/// <summary>
/// Identifiers for animation and particle effects, with NONE as zero, so an unset value means none.
/// </summary>
public enum ANIM
{
	NONE,
	GrindWheel_grind,
	Particle_swing_hitupdown,
	Particle_swing_hitcircleyellow,
	Particle_swing_qteslash,
	Particle_swing_hitslash,
	Particle_swing_hitround,
	Particle_swing_hitcircleblue,
	Particle_swing_hitjab,
	Particle_hit_animated_10,
	wrap_seq_anim_wrap
}
