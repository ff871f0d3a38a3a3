namespace ZentaBex{
	/// <summary>
	/// One input sample: the move since the last sample (dx, dy), its speed (vx, vy) and whether
	/// the fire button is held.
	/// </summary>
	public struct Move {
		public float dx;
		public float dy;
		public float vx;
		public float vy;
		public bool pressed;
	}
}
