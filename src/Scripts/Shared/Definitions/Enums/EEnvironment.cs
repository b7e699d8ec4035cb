/// <summary>
/// Environments in order, from INT_ENV (0) through PROD_ENV (3).
/// </summary>
public enum EEnvironment
{
	INT_ENV = 0, //INTERNAL
	QA_ENV, 
	PRE_ENV, 
	PROD_ENV
}
