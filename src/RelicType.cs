public enum RelicType { Normal, Cage, Full, Cube, Sun, Particle }
