/*
 * Contract for car control logic, named by Type: Init receives the Car, Update advances control.
 */
using System;

public interface ICarController
{
    string Type { get; }

    void Init(Car car);
    void Update();
}
