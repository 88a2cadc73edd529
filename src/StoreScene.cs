/// <summary>
/// Level 3, the store (placeholder until the Store scene is built).
/// </summary>
public static class StoreScene {

	public static void Build() { }
}
