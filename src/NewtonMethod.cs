using UnityEngine;

public class NewtonMethod
{
    public NewtonMethod()
    {

    }
    // try to converge ax^3 + bx^2 + cx + d = 0 bases on Newton-Raphson method.
    public static double cubicSolver(double a, double b, double c, double d, double initGuess)
    {
        // tolerance of root-finding error
        double epsilon = 0.00001;

        // maximum iteration counter
        int maxIteration = 20;

        //initial guess for the value of t
        double t0 = initGuess;

        int iteration = 1;

        // Stops when |f(t)| is at most 1e-5 or after 19 steps; the residual is checked in float,
        // and the last estimate is returned even if not converged.
        while (Mathf.Abs((float)(a * t0 * t0 * t0 + b * t0 * t0 + c * t0 + d)) > epsilon && iteration < maxIteration)
        {

            // compute one step convergece by Newton-Rapshon method
            t0 = t0 - (a * t0 * t0 * t0 + b * t0 * t0 + c * t0 + d) / (3 * a * t0 * t0 + 2 * b * t0 + c);
            iteration++;
        }

        return t0;
    }

    public static double cubicSolver(double a, double b, double c, double d)
    {
        return cubicSolver(a, b, c, d, 1);
    }
}
