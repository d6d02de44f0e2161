// Black shares White's value, so it prints as White; None and Null keep 7 and 8.
public enum CubeType { White, Blue, Green, Yellow, Pink, Red, Orange, Black = White, None = 7, Null }
