/*
 * Holds one difficulty tier's settings: the spawn interval, the points for each waste, how many
 * strikes fill the tier's bar, and its colour.
 */
using UnityEngine;
using Colyseus;

public class Checkpoint {

    public float spawnInterval;
    public int pointsPerWaste;
    public int nbOfSegmentation;
    public Color difficultyColor;

    public Checkpoint(float spawnInterval, int pointsPerWaste, int nbOfSegmentation, Color difficultyColor) {
        this.spawnInterval = spawnInterval;
        this.pointsPerWaste = pointsPerWaste;
        this.nbOfSegmentation = nbOfSegmentation;
        this.difficultyColor = difficultyColor;
    }
}
