/*
 * Draws normally distributed numbers with mean m and spread s, using the polar Marsaglia method on
 * points taken from the supplied Random.
 */
using System;

public class Gauss
{
    private Random rnd;
    private double m;
    private double s;

    public Gauss(Random rnd, double m, double s)
    {
        this.rnd = rnd;
        this.m = m;
        this.s = s;
    }

    public double Next()
    {
        return this.s * this.gauss_N() + this.m;
    }

    public double gauss_N()
    {
        double x;
        double y;
        double r;

        // Points outside the unit disc, or at the origin where Log(r) is undefined, are drawn
        // again.
        do
        {
            x = rnd.Next(-500000, 500001) / 500000.0;
            y = rnd.Next(-500000, 500001) / 500000.0;
            r = x * x + y * y;
        } while (r >= 1.0 || r == 0);

        r = Math.Sqrt(-2.0 * Math.Log(r) / r);
        return x * r;
    }
}
