namespace XNAAnimation {
	/// <summary>
	/// イージング関数
	///    t 経過時間, b 開始値, c 変化量, d 継続時間
	/// </summary>
	public delegate float AnimationFunction(float t, float b, float c, float d);
}
