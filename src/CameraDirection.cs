public enum CameraDirection { All, North, East, South, West }
