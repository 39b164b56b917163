/*
 * Per-player strike: segment count, segment progress and a color string.
 */
using System;
using Colyseus.Schema;

public class Strike : Schema {

    [Type(0, "number")]
    public float     segmentsCount;

    [Type(1, "number")]
    public float    segmentProgess;

    [Type(2, "string")]
    public string   color;
}
