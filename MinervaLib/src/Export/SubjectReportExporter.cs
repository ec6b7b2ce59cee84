/*
 * Writes a subject report into a PDF document, filling in names and context from the shared
 * CoordinationData instance. It first resolves the degrees, subject details and author name, then
 * sets the document properties and first-page heading. It then writes fixed sections in order:
 * identification, evaluation weights, development balance, attendance and results, and improvement
 * proposals with a numbered event schedule. Most values are read from the report's Data dictionary
 * by fixed keys, so these keys must match the ones the report data stores. Layout helpers from
 * ReportPdfExporter produce the headers, list items and text fields.
 */
using MinervaLib.TorleZa;

namespace MinervaLib.Export
{
    internal class SubjectReportExporter
    {
        public static void ToPdf(PdfDocument pdf, SubjectReport subjectReport)
        {
            // Stays null unless at least one degree qualifies, so the degrees item receives null
            // rather than an empty string.
            string? degrees = null;
            var degreesFromSubject = CoordinationData.Instance.DegreesFromSubject(subjectReport.SubjectCode);
            if (CoordinationData.Instance.DegreeGroupsById.ContainsKey(subjectReport.DegreeGroupId))
            {
                foreach (var degree in CoordinationData.Instance.DegreeGroupsById[subjectReport.DegreeGroupId].Degrees)
                {
                    // Keeps only degrees of the report's group that are also among the subject's
                    // degrees. Example: group degrees A, B and C with the subject taught in A and
                    // C gives "A", a newline, then "C", once the trailing newline is trimmed.
                    if (degreesFromSubject.Find((Degree deg) => deg.Id == degree.Id) != null)
                    {
                        // Appending to null starts the string with this name.
                        degrees += $"{degree.NameCas}\n";
                    }
                }
                if (degrees != null)
                {
                    degrees = degrees.TrimEnd('\n');
                }
            }
            // All three stay null when the subject code is not in SubjectsById.
            string? subjectName = null;
            string? subjectCourse = null;
            string? subjectAnnual = null;
            if (CoordinationData.Instance.SubjectsById.ContainsKey(subjectReport.SubjectCode))
            {
                var subject = CoordinationData.Instance.SubjectsById[subjectReport.SubjectCode];
                subjectName = subject.NameCas;
                // The course comes from the pair of degree group and subject, not from the subject
                // alone.
                subjectCourse = CoordinationData.Instance.SubjectCourseInDegreeGroup(subjectReport.DegreeGroupId, subject.Id).ToString();
                subjectAnnual = subject.Annual ? "Sí" : "No";
            }
            // Shows the lecturer's name when the stored author email is known, otherwise the
            // stored value itself.
            string? author = subjectReport.Author;
            if (CoordinationData.Instance.LecturerByEmail.ContainsKey(author))
            {
                author = CoordinationData.Instance.LecturerByEmail[subjectReport.Author].Name;
            }

            // The subject name is used as the title and is also passed as the fourth argument; the
            // heading's subtitle is the current date formatted with "/" separators.
            pdf.SetProperties(
                title: subjectName,
                subject: "Informe de Asignatura",
                author: author,
                subjectName,
                firstPageHeading: new PdfPageHeading
                {
                    Title = "Universidad de Ejemplo / Adibide Unibertsitatea (UDE)",
                    SubTitle = Utils.Dates.AsDdMmYyyyFormat(DateTime.Now, "/"),
                    ImageUrl = ReportPdfExporter.VeldevikAlletoLogoUrl,
                }
            );

            // Each section starts with a header, and the list items that follow go into the
            // paragraph just started.
            ReportPdfExporter.AddHeader(pdf, 1, "Informe de Asignatura", false);
            pdf.StartParagraph();
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Asignatura: {0}", subjectName);
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Grado(s): {0}", degrees);
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Curso: {0}", subjectCourse);
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Anual: {0}", subjectAnnual);
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Coordinador/a: {0}", author);

            ReportPdfExporter.AddHeader(pdf, 1, "Evaluación de la asignatura");
            pdf.StartParagraph();
            // Nine evaluation weights stored under keys numbered 1 to 9, each printed with a
            // percent sign after the value.
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Prueba escrita a desarrollar: {0}%", subjectReport.Data?["subject-eval-number-1"]);
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Prueba tipo test: {0}%", subjectReport.Data?["subject-eval-number-2"]);
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Defensa oral: {0}%", subjectReport.Data["subject-eval-number-3"]);
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Realización de prácticas: {0}%", subjectReport.Data["subject-eval-number-4"]);
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Trabajos individuales: {0}%", subjectReport.Data["subject-eval-number-5"]);
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Trabajos en equipo: {0}%", subjectReport.Data["subject-eval-number-6"]);
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Exposición de trabajos: {0}%", subjectReport.Data["subject-eval-number-7"]);
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Portfolio: {0}%", subjectReport.Data["subject-eval-number-8"]);
            ReportPdfExporter.AddListItemIfNotEmpty(pdf, "Otros: {0}%", subjectReport.Data["subject-eval-number-9"]);
            
            ReportPdfExporter.AddHeader(pdf, 1, "Balance del desarrollo de la asignatura");

            ReportPdfExporter.AddHeader(pdf, 2, "Grado de cumplimiento del temario");
            pdf.StartParagraph();
            // The level key is spelled differently from the text key below, and each must match
            // the key stored in Data. The stored value is turned into its FullfillmentDegree
            // description, and the line is left out when the value is null or empty.
            var fulfillmentDegree = subjectReport.Data?["fullfillment-degree"];
            if (!string.IsNullOrEmpty(fulfillmentDegree))
            {
                string fulfillmentDegreeDescription = Enums.GetDescription(typeof(FullfillmentDegree), fulfillmentDegree);
                pdf.AddTextToLastParagraph("Nivel de cumplimiento: " + fulfillmentDegreeDescription);
            }
            ReportPdfExporter.AddTextField(pdf, "Observaciones/Aclaraciones:", subjectReport.Data?["fulfillment-degree-text"]);

            ReportPdfExporter.AddHeader(pdf, 2, "Coordinación");
            ReportPdfExporter.AddTextField(pdf, "Coordinación entre los equipos docentes de la asignatura", subjectReport.Data?["coordination-changes-lecturers"]);
            ReportPdfExporter.AddTextField(pdf, "Coordinación horizontal", subjectReport.Data?["coordination-changes-horizontal"]);
            ReportPdfExporter.AddTextField(pdf, "Coordinación vertical", subjectReport.Data?["coordination-changes-vertical"]);

            ReportPdfExporter.AddHeader(pdf, 1, "Criterios de evaluación");
            ReportPdfExporter.AddTextField(pdf, "Análisis de los criterios de evaluación y problemas detectados", subjectReport.Data["evaluation-analysis"]);
            
            ReportPdfExporter.AddHeader(pdf, 1, "Asistencia y resultados académicos");

            ReportPdfExporter.AddHeader(pdf, 2, "Asistencia a clase");
            ReportPdfExporter.AddTextField(pdf, "Porcentaje de asistencia regular", subjectReport.Data["attendance-percentage"]);
            ReportPdfExporter.AddTextField(pdf, "Valoración sobre la asistencia", subjectReport.Data["attendance-analysis"]);

            ReportPdfExporter.AddHeader(pdf, 2, "Resultados académicos");
            // These statistics are built from the whole report rather than from a single Data
            // field.
            ReportPdfExporter.AddSubjectResultsStats(pdf, subjectReport);
            ReportPdfExporter.AddTextField(pdf, "Valoración sobre los resultados", subjectReport.Data["results-analysis"]);

            ReportPdfExporter.AddHeader(pdf, 1, "Cambios y propuestas de mejora");

            ReportPdfExporter.AddHeader(pdf, 2, "Incorporaciones, cambios y mejoras para el curso siguiente");

            ReportPdfExporter.AddHeader(pdf, 3, "Programa / Orden de temas / Contenidos");
            // Keys textarea-2-1-1 to textarea-2-1-4 fill, in order, the four sub-sections under
            // the level-2 header above.
            ReportPdfExporter.AddTextField(pdf, "Descripción, justificación y mejoras previstas", subjectReport.Data["textarea-2-1-1"]);

            ReportPdfExporter.AddHeader(pdf, 3, "Metodologías docentes");
            ReportPdfExporter.AddTextField(pdf, "Descripción, justificación y mejoras previstas", subjectReport.Data["textarea-2-1-2"]);

            ReportPdfExporter.AddHeader(pdf, 3, "Criterios de evaluación");
            ReportPdfExporter.AddTextField(pdf, "Descripción, justificación y mejoras previstas", subjectReport.Data["textarea-2-1-3"]);

            ReportPdfExporter.AddHeader(pdf, 3, "Otros");
            ReportPdfExporter.AddTextField(pdf, "Descripción, justificación y mejoras previstas", subjectReport.Data["textarea-2-1-4"]);

            ReportPdfExporter.AddHeader(pdf, 2, "Cambios sustanciales que afectan a la estructura de la titulación");
            ReportPdfExporter.AddTextField(pdf, "Descripción, justificación y mejoras previstas", subjectReport.Data["textarea-2-2"]);

            ReportPdfExporter.AddHeader(pdf, 2, "Cronograma de eventos de la asignatura para el siguiente curso");
            // Events are read from paired keys numbered from 1. The loop stops at the first index
            // whose name or weeks entry is missing or blank, and never reads past index 19.
            // Example: entries 1 and 2 filled, 3 blank and 4 filled prints events 1 and 2 only.
            int eventIndex = 1;
            string keyName = $"event-name-2-3-1-{eventIndex}";
            string keyWeeks = $"event-weeks-2-3-1-{eventIndex}";
            while (
                        eventIndex < 20 &&
                        subjectReport.Data.ContainsKey(keyName) &&
                        subjectReport.Data.ContainsKey(keyWeeks) &&
                        !string.IsNullOrWhiteSpace(subjectReport.Data[keyName]) &&
                        !string.IsNullOrWhiteSpace(subjectReport.Data[keyWeeks])
                  )
            {
                // Each event prints as "Evento n: name (weeks)", with n counting from 1.
                ReportPdfExporter.AddListItemIfNotEmpty(pdf, $"Evento {eventIndex}: {subjectReport.Data[keyName]} ({subjectReport.Data[keyWeeks]})");
                eventIndex++;
                keyName = $"event-name-2-3-1-{eventIndex}";
                keyWeeks = $"event-weeks-2-3-1-{eventIndex}";
            }
        }
    }
}
