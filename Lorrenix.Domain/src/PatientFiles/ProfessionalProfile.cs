/*
 * Five professions valued 1 to 5; the default zero matches none.
 */
namespace Lorrenix.Domain.PatientFiles;

public enum ProfessionalProfile
{
    Osteopata = 1,
    Fisioterapista = 2,
    Medico = 3,
    Psicologo = 4,
    Nutrizionista = 5
}
