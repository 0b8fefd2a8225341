namespace LorvoNor.TubeCreator {
	//--------------------
	// XMath
	//--------------------
	public static class XMath
	{
		// Degrees times this ratio give radians.
		public const float AngleToRadRatio = UnityEngine.Mathf.PI / 180.0f;
	}
}
