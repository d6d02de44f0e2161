public enum TileType { Empty, Normal, Hidden, Elevator, Button, Teleport, Hole, Floor, Button_Down }
