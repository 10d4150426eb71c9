/*
 * Plain class exposing an Update method whose body is empty.
 */
using UnityEngine;

public class Tutorial {
    public void Update() {
    }
}
