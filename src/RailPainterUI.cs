using UnityEngine;

public static class RailPainterUI {
	// Green for a gain, orange for a cost.
	public static Color32 GetColorForPrice (int price) {
		return price >= 0 ? new Color32(80, 255, 100, 255) : new Color32(255, 160, 40, 255);
	}
}
