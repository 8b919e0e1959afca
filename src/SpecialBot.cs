/*
 * A Bot whose Start only caches its abilities and whose OnDestroy does nothing, replacing Bot's
 * versions.
 */
using UnityEngine;

public class SpecialBot : Bot {

    protected override void Start() {
        moveAbility = GetAbility<MoveAbility>();
        pathFindAbility = GetAbility<PathFindAbility>();
        health = GetAbility<Health>();  
    }

    protected override void OnDestroy() {
    }

}
