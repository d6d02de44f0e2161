public enum RelicType { Sun, Normal, Cage, Full, Cube, Particle }
