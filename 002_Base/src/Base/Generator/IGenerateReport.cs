/*
 * A service provider collecting generator errors and warnings, and a generate-phase event handler.
 */
using System;

namespace Norrinex.ORMapper.Base.Generator
{
public interface IGenerateReport : IServiceProvider
{
	void ReportError(GeneratorBase self, string error);
	void ReportWarning(GeneratorBase self, string warning);
}

public delegate void GeneratePhaseHandler(object sender, GeneratePhaseArgs args);

}
