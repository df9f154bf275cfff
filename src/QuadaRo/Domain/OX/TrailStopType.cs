/*
 * Enumerates trailing-stop kinds numbered from 1, so zero matches none of them.
 */
namespace QuadaRo.Domain.OX
{
	
	public enum TrailStopType
	{
		Absolute = 1,
		Percent = 2,
		MinMove = 3,
	};	
}//namespace
