namespace DraveVia
{
    /// <summary>
    /// Tells which kind of node an application object was added as; null passes every check.
    /// </summary>
    internal interface ITypeEnquiry
    {
        bool IsNodeOrNull(object obj);
        bool IsGeometryOrNull(object obj);
        bool IsGeometryOrParameterOrNull(object obj);
        bool IsParameterOrVariableOrNull(object obj);
        bool IsDimensionOrRadiusOrNull(object obj);
        bool IsDimensionOrRadiusOrEquationOrNull(object obj);
        bool IsDimensionOrNull(object obj);
        bool IsRadiusOrNull(object obj);
        bool IsParameterOrNull(object obj);
        bool IsVariableOrNull(object obj);
        bool IsEquationOrNull(object obj);
        bool TypesAreIdenticalOrNull(object obj1, object obj2);
    }
}
